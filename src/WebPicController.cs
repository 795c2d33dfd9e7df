/*
 * Fetches images by URL and caches each resulting Texture2D for the life of a persistent
 * singleton. GetWebPic applies a cached texture at once, or records the UITexture target or
 * callback under the URL and starts a request; WWWCallback then fades the texture into the target,
 * invokes the callback and caches the texture. DownloadKakaoImage only fills the cache and raises
 * one stored handler. ClearData empties the cache and every pending entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebPicController : MonoBehaviour

{

    public delegate void CallbackPic(Texture2D tex);

    Dictionary<string, Texture2D> _pics = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Holds one callback per URL. A second request for a URL that is still pending keeps the first
    /// callback, although another download is started.
    /// </summary>
    Dictionary<string, CallbackPic> _callbacks = new Dictionary<string, CallbackPic>();

    Dictionary<string, UITexture> _targets = new Dictionary<string, UITexture>();



    public delegate void EventHandler();

    /// <summary>
    /// A single field, overwritten on each DownloadKakaoImage call. If two downloads overlap, both
    /// completions raise the later handler.
    /// </summary>
    public event EventHandler _hdr;


    static WebPicController _instance = null;//singleton object


    public static WebPicController GetSharedInstance()

    {

        if (_instance == null)

        {
            GameObject obj = new GameObject();

            obj.name = "WebPicController";

            obj.AddComponent<WebPicController>();

            _instance = obj.GetComponent<WebPicController>();

            DontDestroyOnLoad(obj);
        }




        return _instance;

    }



    public void ClearData()

    {

        _pics.Clear();

        _callbacks.Clear();

        _targets.Clear();

    }


    public void DownloadKakaoImage(string imageUrl, EventHandler hdr = null)
    {

        Debug.Log("DownloadKakaoImage : " + imageUrl);

        _hdr = hdr;



        // A cached or empty URL raises the handler at once, without starting a request.
        if (_pics.ContainsKey(imageUrl) || imageUrl.Length == 0)

        {

            if (_hdr != null)
                _hdr();

            return;
        }

        StartCoroutine(WWWRequest.RequestUrl(imageUrl, null, null, WWWCallback2));
        }


    void WWWCallback2(WWW www)
    {


        // On failure the handler is not raised and nothing is cached.
        if (www == null || www.texture == null)

        {
            return;
        }


        _pics.Add(www.url, www.texture);
        
        if (_hdr != null)

            _hdr();
        }



    public void GetWebPic(string url, UITexture target)

    {

        Debug.Log("GetWebPic " + url);


        if (url.Length == 0)

            return;


        // A cached URL with a null target falls through to the else branch and is downloaded
        // again.
        if (_pics.ContainsKey(url) && target != null)

        {

            target.enabled = true;

            target.mainTexture = _pics[url];

            // Alpha starts at 0 so the tween fades the image from invisible to full over 0.5
            // seconds.
            target.alpha = 0f;

            TweenAlpha.Begin(target.gameObject, 0.5f, 1f);
        }


        else

        {

            if (!_targets.ContainsKey(url))

                _targets.Add(url, target);



            StartCoroutine(WWWRequest.RequestUrl(url, null, null, WWWCallback));
        }

    }



    public void AddFadeIn(GameObject go)

    {

        // Each call adds another TweenAlpha component, which fades from 0 to 1 over 0.5 seconds
        // with ease-in.
        TweenAlpha fade = go.AddComponent<TweenAlpha>();

        fade.from = 0;

        fade.to = 1;

        fade.duration = 0.5f;

        fade.method = UITweener.Method.EaseIn;
    }


    public void GetWebPic(string url, CallbackPic callback)

    {


        // A cached URL runs the callback synchronously, before GetWebPic returns.
        if (_pics.ContainsKey(url))


            callback(_pics[url]);
        else

        {

            if (!_callbacks.ContainsKey(url))

                _callbacks.Add(url, callback);


            StartCoroutine(WWWRequest.RequestUrl(url, null, null, WWWCallback));
        }

    }



    void WWWCallback(WWW www)

    {

        // UnityException raised while applying the texture is swallowed; any steps after the point
        // where it was thrown are skipped, including caching.
        try
        {

            // A failed download disables the target so it does not keep showing an older texture.
            // A pending callback for the URL is not invoked and stays registered.
            if (www == null || www.texture == null || www.bytes.Length == 0)

            {

                if (_targets.ContainsKey(www.url))

                {

                    _targets[www.url].enabled = false;



                    _targets.Remove(www.url);
                }

                return;
            }



            if (www.url.Length > 0 && _targets.ContainsKey(www.url) && _targets[www.url].gameObject != null)

            {


                _targets[www.url].enabled = true;


                _targets[www.url].mainTexture = www.texture;
                _targets[www.url].alpha = 0f;
                TweenAlpha.Begin(_targets[www.url].gameObject, 0.5f, 1f);

                _targets.Remove(www.url);
            }


            if (_callbacks.ContainsKey(www.url))

            {

                _callbacks[www.url](www.texture);



                _callbacks.Remove(www.url);
            }





            // Overwriting an existing entry means a repeat download refreshes the cache instead of
            // throwing.
            if (_pics.ContainsKey(www.url))



                _pics[www.url] = www.texture;

            else


                _pics.Add(www.url, www.texture);
        }

        catch (UnityException)

        {
        }
    }



    public void GlobalAddPicURL(string url, Texture2D texture)

    {

        // An existing entry is kept; the new texture is ignored.
        if (!_pics.ContainsKey(url))


            _pics.Add(url, texture);
    }

    public bool IsGlobalLocalPic(string url)
    {
        return _pics.ContainsKey(url);
    }

    public Texture2D GetGlobalPicurl(string url)
    {
        if (_pics.ContainsKey(url))
            return _pics[url];
        else
            return null;
    }
}
