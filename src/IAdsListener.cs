public enum AdType
{
    Incentive,
    Interstitial,
}

public enum AdEvent
{
    Completed,
    CompletedClosed,
    Closed,
    Faild,
}

public enum AdsResult
{
    Completed,
    Closed,
    Failed,
}

/// <summary>
/// 发给广告SDK的显示状态，1为隐藏
/// </summary>
public enum AdVisibility
{
    Visibility = 0,
    Hidden = 1,
}

public interface IAdsListener
{
    string AdSite { get; }
    void OnAdAvailable(string param);
    void OnAdClicked(string param);
    void OnAdClosed(string param);
    void OnAdImpressed(string param);
    void OnAdPlayCompleted(string param);
    void OnAdShowFailed(string param);
}
