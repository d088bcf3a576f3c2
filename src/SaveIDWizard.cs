using System;
using UnityEngine;
using UnityEngine.SceneManagement;

//Place in the editor folder so it isn't used at runtime, but it needs to be an used monobehaviour so that we can select in hierarchy
[ExecuteInEditMode]
public class SaveIDWizard : MonoBehaviour
{
    //Assignes every saveable object an ID to allow for saving to be more specific
    public void AssignIDs()
    {
        int index = 0;
        long millis = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
        string sceneName = SceneManager.GetActiveScene().name;
        //Assign an ID to every Saveable
        foreach (Saveable saveable in SaveSystem.GetAllSaveables())
        {
            if (saveable.identifier != null && saveable.identifier == "!!")
            {
                Debug.Log("No ID for object " + saveable.name);
                continue;
            }
            if(saveable.identifier != null && saveable.identifier.StartsWith("!"))
            {
                Debug.Log("Keeping ID " + saveable.identifier + " for object " + saveable.name);
                continue;
            }
            string id = sceneName + "_" + saveable.GetType().Name + "_" + millis.ToString() + "_" + index;
            Debug.Log("Assigning ID " + id + " to object " + saveable.name);
            saveable.identifier = id;
            index++;
        }
    }
}
