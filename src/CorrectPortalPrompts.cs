/*
 * Fills four labels with the keyboard bindings of the four auxiliary actions, once in Start and
 * again whenever UpdatePrompts is called. Each label reads " = " followed by the binding text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CorrectPortalPrompts : MonoBehaviour
{
    public Text aux1;
    public Text aux2;
    public Text aux3;
    public Text aux4;

    void Start()
    {
        UpdatePrompts();
    }

    public void UpdatePrompts()
    {
        var text = InputSystem.GetKeyboardBinding("auxiliary 1");
        aux1.text = " = " + text;
        text = InputSystem.GetKeyboardBinding("auxiliary 2");
        aux2.text = " = " + text;
        text = InputSystem.GetKeyboardBinding("auxiliary 3");
        aux3.text = " = " + text;
        text = InputSystem.GetKeyboardBinding("auxiliary 4");
        aux4.text = " = " + text;
    }
}
