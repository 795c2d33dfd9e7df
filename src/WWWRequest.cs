/*
 * Coroutine helper that sends a Unity WWW request and polls it each frame. It issues a GET without
 * a form, or a POST with form data and optional headers. It stops waiting on completion, on an
 * error, or once accumulated frame time reaches 30 seconds. It then hands the WWW object to the
 * callback in every case, leaving the caller to tell outcomes apart by error and isDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WWWRequest
{
    
    public enum ReturnType
    {
        Faild = -1,
        Error = 0,
        Success = 1,
    }
    
    const float _timeout = 30f;


    public delegate void WWWCallback(WWW www);

    public static IEnumerator RequestUrl(string connectUrl, WWWForm addingForm, Hashtable header, WWWCallback wwwCallback = null)
    {
        WWW www;

        if (addingForm != null)
        {
            if (header != null)
            {
                // Header keys and values become strings for this WWW constructor; two keys with
                // the same string form make Add throw.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (DictionaryEntry entry in header)
                {
                    dic.Add(entry.Key.ToString(), entry.Value.ToString());
                }

                www = new WWW(connectUrl, addingForm.data, dic);
            }
            else
            {
                www = new WWW(connectUrl, addingForm);
            }
        }
        else
        {
            www = new WWW(connectUrl);
        }

        float progressTime = 0.0f;

        // Counts scaled frame time, so with timeScale at 0 deltaTime stays 0 and the request never
        // times out.
        while (!www.isDone && www.error == null && progressTime < _timeout)
        {
            progressTime = progressTime + Time.deltaTime;
            yield return 0;
        }

        if (www.error != null)
        {
            Debug.Log(www.error);
            
            if (wwwCallback != null)
                wwwCallback(www);
        }
        else if (progressTime >= _timeout)
        {
            Debug.Log("Request time out : " + progressTime);

            if (wwwCallback != null)
                wwwCallback(www);
        }
        else
        {
            if (ServerConfig.Instance().GetIsLog())
            {
            }

            if (wwwCallback != null)
                wwwCallback(www); 
        }

    }
}
