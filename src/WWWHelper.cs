/*
 * Fetches a URL in a coroutine on a new GameObject and passes either the response text to callback
 * or the error message to errorCallback, never both.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WWWHelper : MonoBehaviour
{

    private Action<string> callback;
    private Action<string> errorCallback;

    public static void Request(string url, Action<string> callback, Action<string> errorCallback)
    {
        // Each request creates its own GameObject, which is destroyed once the request completes.
        WWWHelper helper = new GameObject("WWWHelper").AddComponent<WWWHelper>();
        helper.callback = callback;
        helper.errorCallback = errorCallback;

        helper.StartCoroutine(helper.WWWCall(url));
    }


    IEnumerator WWWCall(string url)
    {
        WWW www = new WWW(url);

        yield return www;
        if (!String.IsNullOrEmpty(www.error))
        {
            errorCallback(www.error);
        }
        else
        {
            callback(www.text);
        }
        www.Dispose();
        Destroy(gameObject);
    }
}
