/*
 * Menu item that picks which gamepad config file is bound to one slot of
 * InputSystem.controllerBindingsFiles. It cycles through every .config file in the GamepadConfigs
 * folder, plus a none entry. The file list is read once and shared by all instances. Each change
 * writes the chosen path, or null for none, into the slot and then asks InputSystem to reload the
 * configs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using TMPro;

public class InputConfigAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public int configIndex;
    /// <summary>
    /// -1 means no file. Start sets this to the list position of the slot's current path by exact
    /// string comparison, so a path written in any other form stays at -1.
    /// </summary>
    private int fileIndex = -1;

    private static List<string> configFiles;

    private void Start()
    {
        // The folder is read only on the first Start of any instance.
        if (configFiles == null)
        {
            configFiles = new List<string>();
            foreach(var file in Directory.GetFiles(Application.dataPath + "/GamepadConfigs"))
            {
                if (file.EndsWith(".config"))
                {                    
                    configFiles.Add(file);
                }
            }
        }

        for (int i = 0; (i < configFiles.Count); i++)
        {
            if (InputSystem.controllerBindingsFiles[configIndex] == configFiles[i])
            {                
                fileIndex = i;
            }
        }
    }

    public void AdjustLeft()
    {
        fileIndex--;
        // Wraps -1 to the last file; with an empty folder, this stays at -1.
        if (fileIndex < -1)
        {
            fileIndex = configFiles.Count - 1;
        }

        if (fileIndex < 0)
        {
            InputSystem.controllerBindingsFiles[configIndex] = null;
        }
        else
        {
            InputSystem.controllerBindingsFiles[configIndex] = configFiles[fileIndex];
        }

        InputSystem.UpdateControllerConfigs();
    }

    public void AdjustRight()
    {
        fileIndex++;
        if (fileIndex >= configFiles.Count)
        {
            fileIndex = -1;
        }

        if (fileIndex < 0)
        {
            InputSystem.controllerBindingsFiles[configIndex] = null;
        }
        else
        {
            InputSystem.controllerBindingsFiles[configIndex] = configFiles[fileIndex];
        }

        InputSystem.UpdateControllerConfigs();
    }

    public string GetCurrentValue()
    {
        // Otherwise shows the file name without its extension, with underscores turned into
        // spaces.
        if (fileIndex < 0) return "(none)";
        else return Path.GetFileNameWithoutExtension(configFiles[fileIndex]).Replace('_', ' ');
    }
}
