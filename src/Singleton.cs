using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Singleton
{
    static Singleton instance;

    public static Singleton Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Singleton();
                instance.m_SmallAdMgr = new GameObject("SmallAdManager").AddComponent<GL_SmallAdManager>();
            }
            return instance;
        }
    }

    public GL_SmallAdManager m_SmallAdMgr;
}

/// <summary>
/// 窗口广告：拉取、下载并保存网络广告，在游戏界面显示并上报展示和点击
/// </summary>
public class GL_SmallAdManager : MonoBehaviour
{
    const string SaveKey = "WindowAD_NetData";

    public GL_WindowAD m_WindowAD = new GL_WindowAD();
    public GL_DownloadLogic m_DownLoadLogic;
    public GL_ServerCommunication m_SmallAdWWW = new GL_ServerCommunication();
    public bool m_IsSaveNetData;
    public int _windowsADIdentifier;

    public void Init()
    {
        m_IsSaveNetData = !string.IsNullOrEmpty(PlayerPrefs.GetString(SaveKey));
        if (m_IsSaveNetData)
        {
            _windowsADIdentifier = GetSaveNetData().offer_id;
        }
        m_WindowAD.Init();
        m_WindowAD.GetFetchAd();
    }

    public WA_CB_Offer GetSaveNetData()
    {
        return JsonUtility.FromJson<WA_CB_Offer>(PlayerPrefs.GetString(SaveKey));
    }

    public void SaveNetData(WA_CB_Offer offer)
    {
        PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(offer));
        m_IsSaveNetData = true;
    }

    public void CreateSmallAd(GameObject parent)
    {
        WA_CB_Offer offer = null;
        bool isLocal = m_WindowAD.IsLocalAD(ref offer);
        var ad = new GameObject("SmallAd");
        ad.transform.SetParent(parent.transform, false);
        var button = ad.AddComponent<Button>();
        if (!isLocal)
        {
            var video = ad.AddComponent<VideoPlayer>();
            video.url = offer.creative_url;
            video.Play();
        }
        button.onClick.AddListener(() =>
        {
            m_WindowAD.ClickUrl();
            Application.OpenURL(offer.click_url);
        });
        m_WindowAD.PlayAD();
    }
}
