/*
 * Animates one menu row. Selection slides the row 50 units right and brightens it. The row follows
 * its Menu's scroll offset at 250 units per step and fades out away from local y -900. Start
 * records the rest position and alpha before hiding the text.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuOption : MonoBehaviour
{
    private Text text;

    [TextArea]
    public string description;

    public UnityEvent callback;

    [HideInInspector]
    public bool selected;

    private float t;

    private float initialX;

    private float initialTransp;

    private float initialY;

    private float visibleT = 1f;

    [HideInInspector]
    public float yOffset;

    private float yOffsetCurrent;

    [HideInInspector]
    public Menu parentMenu;

    private void Start()
    {
        text = GetComponent<Text>();
        initialX = transform.localPosition.x;
        initialY = transform.localPosition.y;
        initialTransp = text.color.a;
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
    }

    public void MoveUp()
    {
        // The rest position moves too, so Update keeps the row one slot higher after an option
        // above it is removed.
        initialY += 250f;
        transform.localPosition += Vector3.up * 250f;
    }

    private void Update()
    {
        if (selected)
        {
            t = Mathf.Lerp(t, 1f, 20f * Time.unscaledDeltaTime);
        }
        else
        {
            t = Mathf.Lerp(t, 0f, 20f * Time.unscaledDeltaTime);
        }
        yOffsetCurrent = Mathf.Lerp(yOffsetCurrent, yOffset, 20f * Time.unscaledDeltaTime);
        float y = initialY + 250f * yOffsetCurrent;
        visibleT = Mathf.Clamp01(3f - Mathf.Abs((y + 900f) / 250f));
        transform.localPosition = new Vector3(initialX + 50f * t, y, transform.localPosition.z);
        // Alpha runs from half the original value when unselected to the full value when selected,
        // times visibleT; child images copy the same color.
        text.color = new Color(text.color.r, text.color.g, text.color.b, initialTransp / 2f * (1f + t) * visibleT);
        foreach (Image image in GetComponentsInChildren<Image>())
        {
            image.color = text.color;
        }
    }

    public void SkipAnimation()
    {
        t = (selected ? 1f : 0f);
        yOffsetCurrent = yOffset;
        // Before Start the text is null, so only the animation targets are set.
        if (text != null)
        {
            Update();
        }
    }
}
