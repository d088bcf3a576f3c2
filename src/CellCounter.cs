/*
 * Shows a four-digit cell total that pops in scale when cells are added. SpawnCells places a
 * flying "+value" label, under the counter's parent, at a world position; that label later calls
 * AddCells, which raises the total and triggers the pop. SetCells changes the total without the
 * pop.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellCounter : MonoBehaviour
{
    public int total;

    public GameObject cellTextPrefab;

    private float scl = 1f;

    private void Update()
    {
        // Eases back to scale 1 in unscaled time, so the pop still plays while time is slowed or
        // paused.
        scl = Mathf.Lerp(scl, 1f, Time.unscaledDeltaTime * 5f);
        transform.localScale = Vector3.one * scl;
    }

    public void SpawnCells(int value, Color color, Vector3 position)
    {
        var textGO = Instantiate(cellTextPrefab);
        textGO.transform.SetParent(transform.parent, false);
        textGO.transform.localPosition = transform.parent.InverseTransformPoint(position);
        textGO.GetComponent<Text>().color = color;
        textGO.GetComponent<Text>().text = "+" + value;
        textGO.GetComponent<AddCellsToCounter>().value = value;
    }

    public void AddCells(int value)
    {
        total += value;
        // Pads to four digits, e.g. 42 shows as 0042.
        GetComponent<Text>().text = total.ToString("0000");
        scl = 1.2f;
    }

    public void SetCells(int value)
    {
        total = value;
        GetComponent<Text>().text = total.ToString("0000");
    }
}
