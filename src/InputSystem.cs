/*
 * Maps keyboard keys, joystick buttons and joystick axes onto named controls and lets callers read
 * them through static methods. At Start it builds default keyboard bindings, merges them into any
 * saved ones and loads up to two controller binding files. All bindings are then combined into one
 * list. Each LateUpdate picks the active joystick, sums every binding into the control of the same
 * name, clamps the result and records press edges. Reads return nothing while a timer, menu mode
 * or rebinding is in effect. Rebinding captures the next key press into a string for the caller to
 * store.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using UnityRandom = UnityEngine.Random;
using System;
using System.IO;

public class InputSystem : MonoBehaviour
{
    public static InputSystem instance;

    /// <summary>
    /// Control names here must match the controlName of each binding exactly. A binding with no
    /// match is ignored.
    /// </summary>
    public List<Control> controls;
    private List<Binding> defaultKeyboardBindings;

    private List<Binding> keyboardBindings;
    private List<Binding> controllerBindings1;
    private List<Binding> controllerBindings2;
    /// <summary>
    /// Holds keyboard, then controller 1, then controller 2 bindings. It is rebuilt by
    /// UpdateBindings and stays null until Start has run.
    /// </summary>
    private List<Binding> bindings;

    public static string[] controllerBindingsFiles;
    public static float cameraSpeed = 1f;
    public static float mouseSensitivity = 1f;

    private bool inMenu;
    private bool waitingForControl;
    private string wfcString;

    /// <summary>
    /// Starts below zero so controls respond from the first frame.
    /// </summary>
    private float disableTimer = -1f;

    /// <summary>
    /// Joystick numbering in Unity input names starts at 1.
    /// </summary>
    private int activeController = 1;

    [System.Serializable]
    public class Control
    {
        public string name;

        /// <summary>
        /// Holds last frame's clamped value and is used only for edge detection.
        /// </summary>
        [HideInInspector]
        public float previousValue;
        [HideInInspector]
        public float value;
        /// <summary>
        /// True only on the frame the value first reaches 0.6 or more from below. wasPressedNeg is
        /// the mirror case at -0.6.
        /// </summary>
        [HideInInspector]
        public bool wasPressed;
        [HideInInspector]
        public bool wasPressedNeg;
    }

    [System.Serializable]
    public class Binding
    {
        /// <summary>
        /// Serves as the key for merging saved bindings with defaults and for looking up or
        /// changing a keyboard binding.
        /// </summary>
        public string bindingIdentifier;
        public string controlName;
        /// <summary>
        /// Selects Input.GetAxis when true and Input.GetKey otherwise.
        /// </summary>
        public bool isAxis;
        public string inputName;
        public float multiplier;
        /// <summary>
        /// For axis bindings only, this remaps -1..1 to 0..1.
        /// </summary>
        public bool isTriggerLike;
    }

    /// <summary>
    /// Wraps the array because JsonUtility cannot serialize a bare array or list at the top level.
    /// </summary>
    [System.Serializable]
    private class BindingArray
    {
        public Binding[] bindings;
    }

    private void Start()
    {
        // Must be set before UpdateControllerConfigs, which goes through instance.
        instance = this;

        // Both slots have to exist before they are read below.
        controllerBindingsFiles = new string[2];

        defaultKeyboardBindings = new List<Binding>();
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "move forward",
            controlName = "Vertical",
            inputName = "w",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "move backward",
            controlName = "Vertical",
            inputName = "s",
            multiplier = -1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "move left",
            controlName = "Horizontal",
            inputName = "a",
            multiplier = -1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "move right",
            controlName = "Horizontal",
            inputName = "d",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });

        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "turn up",
            controlName = "Pitch",
            inputName = "up",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "turn down",
            controlName = "Pitch",
            inputName = "down",
            multiplier = -1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "turn left",
            controlName = "Yaw",
            inputName = "left",
            multiplier = -1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "turn right",
            controlName = "Yaw",
            inputName = "right",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });

        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "auxiliary 1",
            controlName = "Cross",
            inputName = "space",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "auxiliary 2",
            controlName = "Square",
            inputName = "left ctrl",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "auxiliary 3",
            controlName = "Triangle",
            inputName = "mouse 0",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "auxiliary 4",
            controlName = "Circle",
            inputName = "mouse 1",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });

        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "select left",
            controlName = "DLeft",
            inputName = "1",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "select center",
            controlName = "DDown",
            inputName = "2",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });
        defaultKeyboardBindings.Add(new Binding()
        {
            bindingIdentifier = "select right",
            controlName = "DRight",
            inputName = "3",
            multiplier = 1f,
            isAxis = false,
            isTriggerLike = false
        });



        // The defaults are serialized so they can serve as the fallback when nothing is saved.
        string defaultKeyboardBindingsJson = JsonUtility.ToJson(new BindingArray()
        {
            bindings = defaultKeyboardBindings.ToArray()
        });

        BindingArray keyboardBindingArray = new BindingArray();
        JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("KeyboardBindings", defaultKeyboardBindingsJson), keyboardBindingArray);
        // Saved bindings come first, in their stored order.
        keyboardBindings = new List<Binding>(keyboardBindingArray.bindings);

        // Any default whose identifier is missing from the saved list is appended. Actions without
        // a saved binding thereby get their default, and saved entries are all kept.
        foreach (Binding defaultBinding in defaultKeyboardBindings)
        {
            bool contains = false;
            foreach (Binding userBinding in keyboardBindings)
            {
                if (userBinding.bindingIdentifier == defaultBinding.bindingIdentifier)
                {
                    contains = true;
                    break;
                }
            }
            if(!contains)
            {
                keyboardBindings.Add(defaultBinding);
            }
        }



        // A null or empty path means that controller slot has no file.
        controllerBindingsFiles[0] = PlayerPrefs.GetString("ControllerBindingFile1", null);
        controllerBindingsFiles[1] = PlayerPrefs.GetString("ControllerBindingFile2", null);

        controllerBindings1 = new List<Binding>();
        controllerBindings2 = new List<Binding>();
        // This also builds the combined bindings list that LateUpdate iterates.
        UpdateControllerConfigs();


        cameraSpeed = PlayerPrefs.GetFloat("CameraSpeed", 1f);
        mouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity", 1f);

        // The default of 0.005 gives 200 physics steps per second.
        Time.fixedDeltaTime = PlayerPrefs.GetFloat("PhysicsTimestep", 0.005f);
        OverlayCamera.normalTimeScale = PlayerPrefs.GetFloat("PhysicsTimescale", 1f);
    }

    private void UpdateBindings()
    {
        // Every binding is summed into its control, so the order only sets evaluation order, not
        // the result.
        bindings = new List<Binding>();
        bindings.AddRange(keyboardBindings);
        bindings.AddRange(controllerBindings1);
        bindings.AddRange(controllerBindings2);
    }

    /// <summary>
    /// For each of the two slots, it reads the JSON file at the stored path. If the read or parse
    /// throws, the error is logged and the slot gets no bindings. A file with no bindings array
    /// also yields an empty list. It then rebuilds the combined list.
    /// </summary>
    public static void UpdateControllerConfigs()
    {
        for (int i = 0; i < 2; i++)
        {
            BindingArray bindingArray = new BindingArray();
            if (controllerBindingsFiles[i] != null && controllerBindingsFiles[i] != "")
            {
                try
                {
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(controllerBindingsFiles[i]), bindingArray);
                }
                catch (Exception e)
                {
                    Debug.LogError("Could not read controller bindings \"" + controllerBindingsFiles[i] + "\": " + e.Message);
                    bindingArray = new BindingArray();
                }
            }

            if (bindingArray.bindings != null)
            {
                if(i == 0) instance.controllerBindings1 = new List<Binding>(bindingArray.bindings);
                else instance.controllerBindings2 = new List<Binding>(bindingArray.bindings);
            }
            else
            {
                if (i == 0) instance.controllerBindings1 = new List<Binding>();
                else instance.controllerBindings2 = new List<Binding>();
            }
        }

        instance.UpdateBindings();
    }
    /// <summary>
    /// Only keyboard bindings are persisted here. Controller file paths are saved by
    /// SaveMiscellaneous.
    /// </summary>
    private void SaveBindings()
    {
        string keyboardBindingJson = JsonUtility.ToJson(new BindingArray()
        {
            bindings = keyboardBindings.ToArray()
        });

        PlayerPrefs.SetString("KeyboardBindings", keyboardBindingJson);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Finds the binding by identifier and translates its internal key name into a readable one
    /// through EveryKey.keyList. It returns "???" if either lookup fails.
    /// </summary>
    public static string GetKeyboardBinding(string bindingIdentifier)
    {
        foreach (Binding binding in instance.keyboardBindings)
        {
            if (binding.bindingIdentifier == bindingIdentifier)
            {
                foreach(EveryKey.KeycodeInfo key in EveryKey.keyList)
                {
                    if (key.internalName == binding.inputName)
                    {
                        return key.humanName;
                    }
                }
            }
        }

        return "???";
    }
    /// <summary>
    /// Changes every binding with this identifier. An unknown identifier changes nothing, but the
    /// bindings are still saved.
    /// </summary>
    public static void SetKeyboardBinding(string bindingIdentifier, string internalKeyName)
    {
        foreach (Binding binding in instance.keyboardBindings)
        {
            if (binding.bindingIdentifier == bindingIdentifier)
            {
                binding.inputName = internalKeyName;
            }
        }

        instance.SaveBindings();
    }



    private void LateUpdate()
    {
        // Checks joysticks 1 to 16 for button 7 or 9. The first one held becomes active and stays
        // active until another joystick presses one of these buttons.
        for (int i = 1; i <= 16; i++)
        {
            if(Input.GetKey("joystick " + i + " button 7") || Input.GetKey("joystick " + i + " button 9"))
            {
                activeController = i;
                break;
            }
        }

        // Uses unscaled time so the timer still runs when timeScale is 0.
        disableTimer -= Time.unscaledDeltaTime;

        foreach (Control control in controls)
        {
            // The old value is kept before resetting, because the edge checks below compare
            // against it.
            control.previousValue = control.value;
            control.value = 0f;
        }
        foreach (Binding binding in bindings)
        {
            float inputValue = 0f;

            if(binding.isAxis)
            {
                // Any "J1" in the axis name is replaced, so with joystick 3 active, "J1" becomes
                // "J3".
                inputValue = Input.GetAxis(binding.inputName.Replace("J1", "J"+activeController));
                if(binding.isTriggerLike)
                {
                    // For example, -1 becomes 0, 0 becomes 0.5 and 1 becomes 1.
                    inputValue = 0.5f + 0.5f * inputValue;
                }
            }
            else
            {
                // For example, "joystick 1 button 0" becomes "joystick 2 button 0" when joystick 2
                // is active.
                string inputName = binding.inputName.Replace("joystick 1", "joystick " + activeController);
                inputValue = Input.GetKey(inputName) ? 1f : 0f;

                // While IonInventory is in place mode, buttons 0 to 3 of any joystick read as
                // released.
                if(IonInventory.instance != null && IonInventory.instance.placeMode)
                {
                    if (inputName.EndsWith("button 0") || inputName.EndsWith("button 1") ||
                        inputName.EndsWith("button 2") || inputName.EndsWith("button 3"))
                    {
                        inputValue = 0f;
                    }
                }
            }

            // Scales the input so an axis at 0.9 already reaches 1 after clamping, and an axis at
            // 0.54 reaches the 0.6 press threshold. Opposite keys cancel out, since 1.11 - 1.11 =
            // 0.
            inputValue /= 0.9f;

            foreach (Control control in controls)
            {
                if (control.name == binding.controlName)
                {
                    control.value += binding.multiplier * inputValue;
                }
            }
        }

        foreach (Control control in controls)
        {
            control.value = Mathf.Clamp(control.value, -1f, 1f);
            // For example, a previous value of 0.5 and a current value of 0.7 counts as a press.
            // The next frame, at 0.8 with 0.7 before it, does not.
            control.wasPressed = control.value >= 0.6f && control.previousValue < 0.6f;
            control.wasPressedNeg = control.value <= -0.6f && control.previousValue > -0.6f;
        }

        // Capture waits for the 0.2 s timer set by WaitForControl, so key-downs in that window are
        // ignored.
        if(waitingForControl && instance.disableTimer <= 0f)
        {
            foreach (EveryKey.KeycodeInfo keycode in EveryKey.keyList)
            {
                // Joystick and axis inputs are skipped. The loop does not stop early, so if
                // several keys go down in the same frame, the last one in keyList wins.
                if (!keycode.isAxis && !keycode.internalName.Contains("joystick") && Input.GetKeyDown(keycode.internalName))
                {
                    wfcString = keycode.internalName;
                    waitingForControl = false;
                    // The captured key is suppressed for 0.2 s so it does not also trigger a
                    // control.
                    disableTimer = 0.2f;
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 during the disable timer or a rebind, and also in menu mode unless menuCounts is
    /// true. An unknown name is logged and also returns 0.
    /// </summary>
    public static float GetControl(string name, bool menuCounts = false)
    {
        if (instance.disableTimer > 0f || (instance.inMenu && !menuCounts) || instance.waitingForControl) return 0f;

        foreach (Control control in instance.controls)
        {
            if (control.name == name)
            {
                return control.value;
            }
        }
        Debug.LogError("Unknown input control \"" + name + "\"!");
        return 0f;
    }

    public static bool GetControlPressed(string name, bool menuCounts = false)
    {
        if (instance.disableTimer > 0f || (instance.inMenu && !menuCounts) || instance.waitingForControl) return false;

        foreach (Control control in instance.controls)
        {
            if (control.name == name)
            {
                return control.wasPressed;
            }
        }
        Debug.LogError("Unknown input control \"" + name + "\"!");
        return false;
    }

    public static bool GetControlPressedNeg(string name, bool menuCounts = false)
    {
        if (instance.disableTimer > 0f || (instance.inMenu && !menuCounts) || instance.waitingForControl) return false;

        foreach (Control control in instance.controls)
        {
            if (control.name == name)
            {
                return control.wasPressedNeg;
            }
        }
        Debug.LogError("Unknown input control \"" + name + "\"!");
        return false;
    }

    public static void DisableControlsTimed(float timer)
    {
        // Only ever extends the timer. With 0.5 s left, a call with 0.2 leaves it at 0.5.
        if (timer >= instance.disableTimer) instance.disableTimer = timer;
    }

    public static void SetInMenu(bool isInMenu)
    {
        instance.inMenu = isInMenu;
    }
    public static bool IsInMenu()
    {
        return instance.inMenu;
    }

    /// <summary>
    /// Clears the previous capture so GetWFCKey returns null until a new key is taken.
    /// </summary>
    public static void WaitForControl()
    {
        instance.waitingForControl = true;
        instance.wfcString = null;
        instance.disableTimer = 0.2f;
    }
    public static string GetWFCKey()
    {
        return instance.wfcString;
    }

    /// <summary>
    /// Uses the same suppression rules as the getters but ignores menu mode.
    /// </summary>
    public static bool ShouldSuppress()
    {
        return instance.waitingForControl || instance.disableTimer > 0f;
    }

    public void SaveMiscellaneous()
    {
        PlayerPrefs.SetFloat("CameraSpeed", cameraSpeed);
        PlayerPrefs.SetFloat("MouseSensitivity", mouseSensitivity);

        // Saves the two controller file paths so Start can reload them.
        PlayerPrefs.SetString("ControllerBindingFile1", controllerBindingsFiles[0]);
        PlayerPrefs.SetString("ControllerBindingFile2", controllerBindingsFiles[1]);

        PlayerPrefs.SetFloat("PhysicsTimestep", Time.fixedDeltaTime);
        PlayerPrefs.SetFloat("PhysicsTimescale", OverlayCamera.normalTimeScale);

        PlayerPrefs.Save();
    }
}
