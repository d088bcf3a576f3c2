/*
 * Menu item for rebinding one keyboard control. GrabKey asks InputSystem to wait for input, and
 * Update stores the first key it reports as the binding. While waiting, the label shows a prompt;
 * otherwise it shows the current binding.
 */
using UnityEngine;
using TMPro;

public class BindingEditor : MonoBehaviour, HasMenuValue
{
    public string bindingIdentifier;

    private bool waitingForKey;

    private void Start()
    {
        waitingForKey = false;
    }

    private void Update()
    {
        if (waitingForKey && InputSystem.GetWFCKey() != null)
        {
            waitingForKey = false;
            InputSystem.SetKeyboardBinding(bindingIdentifier, InputSystem.GetWFCKey());
        }
    }

    public void GrabKey()
    {
        waitingForKey = true;
        InputSystem.WaitForControl();
    }

    public string GetCurrentValue()
    {
        if (waitingForKey) return "<press a key>";

        return InputSystem.GetKeyboardBinding(bindingIdentifier);
    }
}
