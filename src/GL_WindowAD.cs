/*
 * Chooses which window advert to show and keeps the network advert in step with the server. Init
 * builds a hard-coded local offer and may restore a saved network offer. FetchAD asks the server
 * for offers. CB_FetchAD either reuses the already-downloaded video for the same offer id or
 * starts a download. VideoDownloadSuccessful then turns the first fetched offer into the network
 * offer, with its creative_url pointing at the local file, and saves it. IsLocalAD sets
 * _curADInfo, which PlayAD and ClickUrl read to report impressions and clicks.
 */
using UnityEngine;

public class GL_WindowAD {
    /// <summary>
    /// Holds the most recent fetch reply. VideoDownloadSuccessful reads offers[0] from it, so it
    /// must still be the reply that started the download.
    /// </summary>
    public WA_CB_OfferInfo offerInfo = new WA_CB_OfferInfo();
    public WA_CB_Offer _curADInfo;
    public WA_CB_Offer _localADInfo;
    public WA_CB_Offer _networkADInfo;

    public void Init()
    {
        Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic = new GL_DownloadLogic();
        // Every offer shares the single file "ad_video.mp4", so downloading a different offer's
        // video overwrites the previous one.
        Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic.Init("ad_video.mp4");
        _localADInfo = new WA_CB_Offer();
        _localADInfo.offer_id = 4;
        _localADInfo.offer_name = "Mr.Cannon";
        _localADInfo.click_url = "https://app.appsflyer.com/com.example.promogame?c={appid}&af_siteid={affid}&pid=example_int&af_click_lookback=7d&clickid={tid}&advertising_id={advertisingId}";
        // The built-in offer has no creative, only a click URL with placeholder tokens in braces.
        _localADInfo.creative_url = string.Empty;

        if (Singleton.Instance.m_SmallAdMgr.m_IsSaveNetData)
        {
            _networkADInfo = Singleton.Instance.m_SmallAdMgr.GetSaveNetData();
        }
    }

    public void GetFetchAd()
    {
        if(Network.IsInternet())
        {
            FetchAD();
        }
    }

    /// <summary>
    /// Returns false and selects the network offer only when there is internet and a network offer
    /// exists. Otherwise it selects the local offer and returns true. The choice is written both to
    /// the ref argument and to _curADInfo.
    /// </summary>
    public bool IsLocalAD(ref WA_CB_Offer info)
    {
        if(Network.IsInternet())
        {
            if(_networkADInfo != null)
            {
                info = _curADInfo = _networkADInfo;
                return false;
            }
        }

        info = _curADInfo = _localADInfo;
        return true;
    }

    /// <summary>
    /// Reads _curADInfo, so IsLocalAD must have been called before this.
    /// </summary>
    public void PlayAD()
    {
        WA_Impression info = new WA_Impression();
        info.offer_id = _curADInfo.offer_id;
        info.impression_time = TimeUtils.ToTimeStamp(System.DateTime.Now).ToString();
        ReportImpression(info);
    }

    public void ClickUrl()
    {
        WA_Click info = new WA_Click();
        info.offer_id = _curADInfo.offer_id;
        info.click_time = TimeUtils.ToTimeStamp(System.DateTime.Now).ToString();
        ReportClick(info);
    }

    public void FetchAD()
    {
        WA_Offer info = new WA_Offer();
        Singleton.Instance.m_SmallAdMgr.m_SmallAdWWW.SendGet(info);
    }

    public void ReportImpression(WA_Impression info)
    {
        string data = JsonUtility.ToJson(info);
        Singleton.Instance.m_SmallAdMgr.m_SmallAdWWW.SendPost(EPostType.Impression, data);
    }

    public void ReportClick(WA_Click info)
    {
        string data = JsonUtility.ToJson(info);
        Singleton.Instance.m_SmallAdMgr.m_SmallAdWWW.SendPost(EPostType.Click, data);
    }

    public void VideoDownloadSuccessful()
    {
        // Storing the offer id lets a later fetch of the same id skip the download while the file
        // still exists.
        Singleton.Instance.m_SmallAdMgr._windowsADIdentifier = offerInfo.offers[0].offer_id;
        _networkADInfo = offerInfo.offers[0];
        // The server's remote creative URL is replaced by the local file path before saving.
        _networkADInfo.creative_url = Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic._filePath;
        Singleton.Instance.m_SmallAdMgr.SaveNetData(_networkADInfo);
    }

    public void CB_FetchAD(string str)
    {
        offerInfo = JsonUtility.FromJson<WA_CB_OfferInfo>(str);
        if (offerInfo == null)
        {            
            return;
        }
        // Only code 400 is treated as a failure here. Any other code continues to the offers
        // check.
        if (offerInfo.code == 400)
        {
            Debug.LogError("~~~AD Pull Abnormal:  " + offerInfo.msg);
            return;
        }
        if (offerInfo.offers.Length == 0)
        {
            Debug.LogError("~~~AD List Null");
            return;
        }

        // Only the first offer in the list is used.
        WA_CB_Offer cb_offerInfo = offerInfo.offers[0];

        // Example: saved id 7, fetched id 7, file present → reuse without downloading. Fetched id
        // 8, or no file → download from creative_url, and the save happens later in
        // VideoDownloadSuccessful.
        if (Singleton.Instance.m_SmallAdMgr._windowsADIdentifier == cb_offerInfo.offer_id && Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic.IsFileExist())
        {
            _networkADInfo = cb_offerInfo;
            _networkADInfo.creative_url = Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic._filePath;
            Singleton.Instance.m_SmallAdMgr.SaveNetData(_networkADInfo);
        }
        else
        {
            Singleton.Instance.m_SmallAdMgr.m_DownLoadLogic.DownloadVideo(cb_offerInfo.creative_url);
        }
    }
    public void CB_Report(string str, EPostType type)
    {
        WA_CB_Msg info = JsonUtility.FromJson<WA_CB_Msg>(str);
        // Only code 200 logs anything. Other codes are ignored without a message.
        if(info.code == 200)
        {
            Debug.Log("~~~WindowAD Report Succeed:  " + type);
        }
    }
}
