/*
 * Sets the cursor texture with its hotspot at the top-left corner, then either locks and hides the
 * cursor or frees and shows it.
 */
using UnityEngine;

public class CustomCursor : MonoBehaviour
{
    public bool lockCursor = true;
    public Texture2D cursor;

    void Start()
    {
        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
