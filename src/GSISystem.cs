/*
 * Keeps a static handle to the component, set in Start, which the static SetMarbleColor uses to
 * store a color on it. Update accumulates unscaled time and wraps it every 0.1 s. PostRequest is a
 * coroutine that POSTs a UTF-8 JSON body and logs a network error when the send fails.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.Networking;

using Object = UnityEngine.Object;
using UnityRandom = UnityEngine.Random;

public class GSISystem : MonoBehaviour
{
    private static GSISystem instance;

    private Color marbleColor;
    private float timeAccumulated;

    /// <summary>
    /// Has to be run through StartCoroutine. The yield suspends it until the request completes.
    /// </summary>
    IEnumerator PostRequest(string url, string json)
    {
        var uwr = new UnityWebRequest(url, "POST");
        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(json);
        uwr.uploadHandler = new UploadHandlerRaw(jsonToSend);
        uwr.downloadHandler = new DownloadHandlerBuffer();
        uwr.SetRequestHeader("Content-Type", "application/json");

        //Send the request then wait here until it returns
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError)
        {
            Debug.Log("Error While Sending: " + uwr.error);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;

        timeAccumulated = 0f;
    }

    /// <summary>
    /// Only valid once Start has run, because instance is null before that.
    /// </summary>
    public static void SetMarbleColor(Color color)
    {
        instance.marbleColor = color;
    }

    private void Update()
    {
        // Uses unscaled time so the count keeps running when timeScale is 0. Subtracting rather
        // than zeroing keeps any overshoot past 0.1 s.
        timeAccumulated += Time.unscaledDeltaTime;
        if (timeAccumulated > 0.1f)
        {
            timeAccumulated -= 0.1f;
        }

    }
}
