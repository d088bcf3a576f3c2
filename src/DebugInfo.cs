/*
 * Debug overlay text showing the level title, the camera's current room name and the marble's
 * position to two decimals, rebuilt every frame. Start hides the background and this object, so
 * nothing updates until something reactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugInfo : MonoBehaviour
{
    public GameObject background;    
    public MarbleControl marble;
    public MarbleCamera camera;

    private string levelTitle = "(no level)";

    void Start()
    {
        background.SetActive(false);
        gameObject.SetActive(false);
        // Takes the title from a PortalNetwork if the scene has one, else from a
        // SubSpaceCameraIntro, else keeps "(no level)".
        var network = FindObjectOfType<PortalNetwork>();
        if (network != null)
        {
            levelTitle = network.levelTitle;
        }
        else
        {
            var cameraIntro = FindObjectOfType<SubSpaceCameraIntro>();
            if (cameraIntro != null)
            {
                levelTitle = cameraIntro.title;
            }
        }
    }

    void Update()
    {
        string text = levelTitle + " - ";

        // If the camera or marble reference is missing, a placeholder is printed in its place.
        if (camera == null)
        {
            text += "(no room)     ";
        }
        else
        {
            text += camera.currentRoomName + "     ";
        }
        

        if (marble == null)
        {
            text += "x=??.?? y=??.?? z=??.??";
        }
        else
        {
            text += "x=" + marble.transform.position.x.ToString("0.00");
            text += " y=" + marble.transform.position.y.ToString("0.00");
            text += " z=" + marble.transform.position.z.ToString("0.00");
        }

        GetComponent<Text>().text = text;
    }
}
