using UnityEngine;

public class GlueMeter : MonoBehaviour
{
    ModuleWedge mw;
    public MarbleControl mc;

    float fadeT;

    // Start is called before the first frame update
    void Start()
    {
        mw = GetComponent<ModuleWedge>();
    }

    // Update is called once per frame
    void Update()
    {
        if (ModuleLists.GetControl("glue") > 0.5f)
        {
            fadeT = Mathf.MoveTowards(fadeT, 1f, Time.deltaTime * 3f);
        }
        else
        {
            fadeT = Mathf.MoveTowards(fadeT, 0f, Time.deltaTime * 0.5f);
        }

        mw.SetAppearance(-135f, 135f - 54f * mc.GetGlueTimer(), 0.45f, new Color(0.6f, 1f, 0f, fadeT), 0.01f);
    }
}
