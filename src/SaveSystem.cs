using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveSystem : MonoBehaviour
{
    //Normally shouldn't be used, but sometimes you'll want to ignore loads during loading (namely when assigning a checkpoint)
    public static bool isLoading = false;

    //This will be static so you can access it without all the annoying references
    public static SaveSystem instance;
    private static Dictionary<string, string> globalSaveVars;

    //save file number; 0 means no save file (nothing to see here, go back to title), and 1 is just normal save gamer
    private static int saveNumber = 0;
    
    private void Awake()
    {
        instance = this;
        LoadGame();
    }

    public static bool SaveFileExists(int number = -1)
    {
        if(number < 0)
        {
            number = saveNumber;
        }
        return File.Exists(Application.persistentDataPath + "/saveData" + number + ".dat");
    }

    private static Dictionary<string, string> GetSaveData()
    {
        if (!File.Exists(Application.persistentDataPath + "/saveData" + saveNumber + ".dat"))
        {
            //If the file doesn't exist, just return a new Dictionary with no entries
            return new Dictionary<string, string>();
        }
        Dictionary<string, string> saveDicc = new Dictionary<string, string>();
        //StreamReaders go line by line in a text file
        StreamReader sr = new StreamReader(Application.persistentDataPath + "/saveData" + saveNumber + ".dat");
        string saveKey = "";
        string saveData = "";
        while (!sr.EndOfStream)
        {
            //First, get the current line
            string line = sr.ReadLine();
            if (line.StartsWith("=> "))
            {
                //Key lines are marked with something
                if (saveKey != "")
                {
                    //Add the current key and data to the list, as we know the current data has been read
                    saveDicc[saveKey] = saveData;
                }
                saveKey = line.Substring(3);
                saveData = ""; //Empty the save data because this is a new key
            }
            else
            {
                //Add a new line if there already exists data
                if (saveData != "")
                {
                    saveData += "\n";
                }
                saveData += line;
            }
        }
        //Cap off the last save data, as there is no "=> " to do it for us
        if (saveKey != "")
        {
            saveDicc[saveKey] = saveData;
        }
        sr.Close();
        return saveDicc;
    }

    //This will be called before any other objects are called because of the Awake() statement
    public static void LoadGame()
    {
        //Create a globalSaveVars if it doesn't exist yet
        if (globalSaveVars == null)
        {
            globalSaveVars = new Dictionary<string, string>();
        }
        Dictionary<string, string> saveDicc = GetSaveData();
        //Load global variables, which have keys that start with ":"
        foreach (KeyValuePair<string, string> pair in saveDicc)
        {
            if (pair.Key.StartsWith(":"))
            {
                globalSaveVars[pair.Key] = pair.Value;
            }
        }
        isLoading = true;
        //Load all of the Saveables
        foreach(Saveable saveable in GetAllSaveables())
        {
            if (saveDicc.ContainsKey(saveable.identifier) && saveable.identifier != "" && saveable.identifier != "!!")
            {
                //Run Load, and catch any exceptions
                try
                {
                    saveable.Load(saveDicc[saveable.identifier]);
                }
                catch(System.Exception ex)
                {
                    //If anything goes wrong, just send the exception to the thingy
                    Debug.LogException(ex);
                }
            }
        }
        isLoading = false;
    }

    public static void SaveGame()
    {
        Dictionary<string, string> saveDicc = GetSaveData();
        //To preserve unloaded saveables, we merely update the dictionary before serializing.
        foreach (Saveable saveable in GetAllSaveables())
        {
            if(saveable.identifier != "" && saveable.identifier != "!!")
            {
                //Run Save, and catch any exceptions
                try
                {
                    saveDicc[saveable.identifier] = saveable.Save();
                }
                catch (System.Exception ex)
                {
                    //If anything goes wrong, just send the exception to the thingy
                    Debug.LogException(ex);
                }
            }
        }
        //Replace global variables in the save file
        foreach (KeyValuePair<string, string> pair in globalSaveVars)
        {
            saveDicc[pair.Key] = pair.Value;
        }
        //StreamWriters write line by line to a text file
        StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/saveData" + saveNumber + ".dat");
        foreach(string key in saveDicc.Keys)
        {
            sw.WriteLine("=> " + key);
            sw.WriteLine(saveDicc[key]);
        }
        //Close the StreamWriter to have the data be written
        sw.Close();
    }

    public static void SetSaveNumber(int saveNumber)
    {
        SaveSystem.saveNumber = saveNumber;
        //Empty globalSaveVars so the new save file's variables replace them
        if(globalSaveVars != null)
        {
            globalSaveVars.Clear();
        }
        //Reload the game from the new save file
        LoadGame();
    }

    public static void CopySaveFile(int src, int dest)
    {
        string srcFilePath = Application.persistentDataPath + "/saveData" + src + ".dat";
        string destFilePath = Application.persistentDataPath + "/saveData" + dest + ".dat";
        File.Copy(srcFilePath, destFilePath);
    }

    public static void DeleteSaveFile(int ind)
    {
        string srcFilePath = Application.persistentDataPath + "/saveData" + ind + ".dat";
        string destFilePath = Application.persistentDataPath + "/saveData" + ind + "_backup_" + DateTime.Now.ToFileTimeUtc() + UnityEngine.Random.Range(0, int.MaxValue) + ".dat";
        File.Move(srcFilePath, destFilePath);
    }

    public static void SetString(string key, string value)
    {
        globalSaveVars[key] = value;
    }

    public static string GetString(string key)
    {
        if (!globalSaveVars.ContainsKey(key))
        {
            return null;
        }
        return globalSaveVars[key];
    }

    public static List<Saveable> GetAllSaveables()
    {
        //SceneManager number 2 please
        List<GameObject> allObjects = new List<GameObject>(); //create a list to be filled
        Scene scene = SceneManager.GetActiveScene(); //get the current scene
        scene.GetRootGameObjects(allObjects); //fill the list with all the objects in the scene
        //Get the Saveable class instance on the objects and their children
        List<Saveable> saveList = new List<Saveable>();
        foreach(GameObject gj in allObjects)
        {
            saveList.AddRange(gj.GetComponentsInChildren<Saveable>(true));
        }
        return saveList; //return that saveList
    }
}
