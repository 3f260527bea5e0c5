/*
 * Serializable request and response shapes used with JsonUtility for the window-ad server. The
 * request classes fill package_name from Application.identifier and fix platform to "android" in
 * their constructors. The response classes carry a code, a message and, for fetches, an offer
 * list.
 */
using UnityEngine;
using System;

[Serializable]
public class WA_Offer  //拉取广告（Fetch AD）
{
    public string package_name;
    public string platform;

    /// <summary>
    /// These two fields become the query string of the fetch GET rather than a JSON body.
    /// </summary>
    public WA_Offer()
    {
        package_name = Application.identifier;
        platform = "android";
    }
}

[Serializable]
public class WA_CB_OfferInfo
{
    public int code;
    public string msg;
    /// <summary>
    /// Only offers[0] is read by the fetch callback.
    /// </summary>
    public WA_CB_Offer[] offers;
}

[Serializable]
public class WA_CB_Offer
{
    public int offer_id;
    public string offer_name;
    public string click_url;
    /// <summary>
    /// Holds the server's download URL when fetched. After download it is overwritten with the
    /// local video path.
    /// </summary>
    public string creative_url;
}

[Serializable]
public class WA_Impression //展示上报
{
    public string package_name;
    public string platform;
    public int offer_id;
    public string impression_time;
    /// <summary>
    /// None of idfa, aid or gaid is assigned by the shown reporting code.
    /// </summary>
    public string idfa;
    public string aid;
    public string gaid;

    public WA_Impression()
    {
        package_name = Application.identifier;
        platform = "android";
    }
}

[Serializable]
public class WA_Click //点击上报
{
    public string package_name;
    public string platform;
    public int offer_id;
    public string click_time;
    public string idfa;
    public string aid;
    public string gaid;

    public WA_Click()
    {
        package_name = Application.identifier;
        platform = "android";
    }
}

[Serializable]
public class WA_CB_Msg
{
    public int code;
    public string msg;
}
