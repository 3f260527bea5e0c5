using UnityEngine;

public class GL_ServerCommunication {
    private string _baseURL = "https://ads-api.example/v1";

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

    private void ParseCallBack(string str, EPostType type)
    {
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
