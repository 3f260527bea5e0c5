/*
 * Builds and sends the ad server requests through coroutines on the small-ad manager. The fetch
 * request is a GET whose query comes from a WA_Offer. Impression and click reports are JSON POSTs.
 * Send waits for each reply and disposes the request. On success, ParseCallBack routes the
 * response text to the window-ad object according to the request type.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public enum EPostType
{
    FetchAD,
    Impression,
    Click,
}

public class GL_ServerCommunication {
    private string _baseURL = "https://ads-api.example/v1";

    /// <summary>
    /// Maps each request type to its endpoint under _baseURL. A value outside the three cases
    /// yields an empty string.
    /// </summary>
    private string GetURL(EPostType type)
    {
        if (type == EPostType.FetchAD)
        {
            return _baseURL + "/offer";
        }
        else if (type == EPostType.Impression)
        {
            return _baseURL + "/impression";
        }
        else if (type == EPostType.Click)
        {
            return _baseURL + "/click";
        }
        return string.Empty;
    }

    public void SendGet(WA_Offer info)
    {
        // Values are appended to the query as they are, e.g. "…/offer?package_name=<app
        // id>&platform=android".
        string url = GetURL(EPostType.FetchAD) + "?package_name=" + info.package_name + "&platform=" + info.platform;
        Singleton.Instance.m_SmallAdMgr.StartCoroutine(Send(UnityWebRequest.Get(url), EPostType.FetchAD));
    }

    public void SendPost(EPostType type, string data)
    {
        UnityWebRequest www = new UnityWebRequest(GetURL(type), "POST");
        www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
        www.downloadHandler = new DownloadHandlerBuffer();
        // The body is the raw UTF-8 bytes of the JSON string. The buffer download handler makes
        // the reply text readable in Send.
        www.SetRequestHeader("Content-Type", "application/json");
        Singleton.Instance.m_SmallAdMgr.StartCoroutine(Send(www, type));
    }

    private IEnumerator Send(UnityWebRequest www, EPostType type)
    {
        // Wrapping the passed-in request in using disposes it when the coroutine finishes, on both
        // the error and the success path.
        using (www)
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("~~~WindowAD " + type + " Error: " + www.error);
            }
            else
            {
                // ParseCallBack is only reached on success. Failures are logged with the request
                // type and get no callback.
                ParseCallBack(www.downloadHandler.text, type);
            }
        }
    }

    private void ParseCallBack(string str, EPostType type)
    {
        // Fetch replies go to CB_FetchAD. Every other type, that is impressions and clicks, goes
        // to CB_Report with the type passed along for logging.
        if(type == EPostType.FetchAD)
        {
            Singleton.Instance.m_SmallAdMgr.m_WindowAD.CB_FetchAD(str);
        }
        else
        {
            Singleton.Instance.m_SmallAdMgr.m_WindowAD.CB_Report(str, type);
        }
    }
}
