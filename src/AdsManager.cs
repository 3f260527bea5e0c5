/*
 * Bridges game code to a native Android ad and analytics object. Static methods forward requests
 * over JNI, and the public on* methods receive ad outcomes as parameter strings and pass them to
 * registered listeners. IniGSDK must run first: it creates the component that receives callbacks,
 * obtains the native object and queries each ad site. DisplayAtPosition can register a one-shot
 * FAdsListener and then shows the ad. For non-banner sites it also shows a loading panel until a
 * close, completion or failure callback for that site arrives. Every wrapper does nothing when the
 * native object is missing, and availability then depends only on network state.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Set only by IniGSDK; DisplayAtPosition calls onAdClosed through it, so that method cannot
	/// run before initialization.
	/// </summary>
	public static AdsManager Instance;
	
	/// <summary>
	/// Site whose full-screen ad is in progress, empty when none; a callback whose parameter
	/// contains this site clears it and hides the loading panel.
	/// </summary>
	private static string currLoadingSite = "";

	/// <summary>
	/// Shared by all callbacks; a listener receives an event when its AdSite occurs, ignoring case,
	/// anywhere in the parameter string.
	/// </summary>
	private static List<IAdsListener> adsListeners = new List<IAdsListener>();

	public static void IniGSDK()
	{
	    var go = new GameObject("GSdk");
        Instance = go.AddComponent<AdsManager>();
        // Camera.main must exist at this point, because the new object is parented to its
        // transform.
        go.transform.parent = Camera.main.transform;
	    
	    // The native object must be obtained before the sites are queried below, otherwise those
	    // queries make no native call.
	    init_sdk();
	    ReadyAtPosition("pass");
	    ReadyAtPosition("help");
	    ReadyAtPosition("hidden");
        ReadyAtPosition("box1");
        ReadyAtPosition("box2");
        // The banner site is only prepared when the no-ads product is not among the recorded
        // purchases.
        if (!Caches.info.IApPurchases.Contains(IapIds.NoAds))
        {
            ReadyAtPosition("Banner");
        }       
    }

    public static void DisplayAtPosition(string position, System.Action<AdsResult> result = null)
	{
		Debug.LogWarning("AdsManager::DisplayAtPosition: " + position);

	    if (result != null)
	    {
	        // Registered before the availability check so that the immediate close below still
	        // reaches the callback, which then receives AdsResult.Closed.
	        AddListeners(new FAdsListener(position, result));
        }
		
		if (!AvailableAtPosition(position))
		{
			// Reuses the normal close path with a parameter built like the native one, e.g.
			// {"adSite":"help"}, so callers get the same outcome either way.
			Instance.onAdClosed("{\"adSite\":\"" + position + "\"}");
			return;
		}		
	    display_at_position(position);
	    
		 // Banners get no loading panel and are never tracked in currLoadingSite.
		 if (position != "Banner") {
	        currLoadingSite = position;

	        var param = "{\"adSite\":\"" + position + "\"}";
	        // The panel receives a callback that reports this site as closed, which hides the
	        // panel and notifies any waiting listener.
	        PanelBase<LoadingPanel>.Instance.Show(() => { Instance.onAdClosed(param); });
	    }
	}

	/// <summary>
	/// position (pass help hidden box1 box2 Banner)
	/// </summary>
	public static bool AvailableAtPosition(string position)
	{
		// The network is checked first; with no connection the native object is not asked at all.
		var result = Network.IsInternet() && available_at_position(position);
		Debug.LogWarning("AdsManager::AvailableAtPosition: " + position + " resutl: " + result);
		return result;
	}
	/// <summary>
	/// Asks the native side about the site without using the answer; IniGSDK calls it once per
	/// site.
	/// </summary>
	public static void ReadyAtPosition(string position){
		available_at_position(position);
	}

	/// <summary>
	/// position (pass help hidden box1 box2 Banner)
	/// </summary>
	public static void ChangeVisibility(string position, AdVisibility visibility)
	{
		Debug.LogWarning("AdsManager::ChangeVisibility: " + position + " visibility: " + visibility);
		change_visibility_of_position(position, (int) visibility);
	}

	/// <summary>
	/// //pid: 购买商品的id, type: 购买商品的类型,price: 价格,currency:货币类型
	/// </summary>
	public static void LogPurchase(string pid, string type, float price, string currency)
	{
		Debug.LogWarning("AdsManager::LogPurchase: " + pid + " type: " + type + " price: " + price + " currency: " + currency);
		log_purchase(pid, type, price, currency);
	}

	/// <summary>
	/// 自定义log日志 
	/// </summary>
	/// <param name="name">购买商品的名字</param>
	/// <param name="type">购买的类型</param>
	public static void LogEvent(string name, string type){		
		Debug.LogWarning("AdsManager::LogEvent: " + name + " type: " + type);
		log_event(name, type);
	}

	/// <summary>
	/// 发起一个震动的行为
	/// </summary>
	public static void CallSystemVibrate(){
		Debug.LogWarning("AdsManager::CallSystemVibrate");
		call_system_vibrate();
	}

	/// <summary>
	/// 获取设备的唯一的Uuid 推荐该方法获取唯一标示
	/// </summary>
	public static string OpenUuid(){
		var result = open_uuid();
		Debug.LogWarning("AdsManager::OpenUuid result: " + result);
		return result;
	}

	/// <summary>
	/// 引导去google play市场 跳转进入应用
	/// </summary>
	public static void ShowRateus()
	{
		Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", Application.identifier));
	}

	// Listeners
	public static void AddListeners(IAdsListener listener)
	{
		// Duplicates are found with Contains, which uses Equals; FAdsListener does not override
		// it, so every DisplayAtPosition call that passes a callback adds a new listener.
		if (!adsListeners.Contains(listener))
		{
			adsListeners.Add(listener);
		}
	}
	public static void RemoveListeners(IAdsListener listener)
	{
		adsListeners.Remove(listener);
	}

	
#region private

	//Android jni 
	private static AndroidJavaObject _javaObject = null;
	private static AndroidJavaObject _javaObject_Unity = null;
	/// <summary>
	/// Any exception is caught and logged, which can leave _javaObject null; every wrapper below
	/// then skips its native call.
	/// </summary>
	private static void init_sdk()
	{
		try{
			Debug.Log("~~~SDK 初始化");
			AndroidJavaClass jc = new AndroidJavaClass("com.cocoa.ad.game.GGame");
			if (jc == null) {
				Debug.Log ("jc == null");
			} else {
				Debug.Log(jc);
			}

			_javaObject = jc.CallStatic<AndroidJavaObject>("getInstance");
			if (_javaObject == null) {
				Debug.Log ("jo == null");
			} else {
				Debug.Log (_javaObject);
			}

			//传递context 引用过去
			AndroidJavaClass jcUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			_javaObject_Unity = jcUnity.GetStatic<AndroidJavaObject> ("currentActivity");

			_javaObject.Call ("setContext", _javaObject_Unity);
		}catch(System.Exception e){
			Debug.LogWarning ("~~~sdkError --" +  e);
		}
	}

	/// <summary>
	/// Defaults to true when the native object is missing, so AvailableAtPosition then returns the
	/// network state alone.
	/// </summary>
	private static bool available_at_position(string position)
	{
		bool result = true;
		if (_javaObject != null)
			result = _javaObject.Call<bool>("adAvailable", position);
		return result;
	}
	private static void display_at_position(string position)
	{
		if (_javaObject != null)
			_javaObject.Call("displayAd", position);
	}
	private static void change_visibility_of_position(string position, int visibility)
	{
		if (_javaObject != null)
			_javaObject.Call("changeSiteVisibility", position, visibility);
	}
	private static void log_event(string name, string type){

		if (_javaObject != null)
			_javaObject.Call("logEvent", name, type);
	}
	private static void call_system_vibrate(){
		if (_javaObject != null)
			_javaObject.CallStatic("runShake", _javaObject_Unity, 1, 1);
	}
	/// <summary>
	/// Returns an empty string when the native object is missing.
	/// </summary>
	private static string open_uuid(){
		string result = "";
		if (_javaObject != null)
			result = _javaObject.Call<string>("getDeviceGAID");
		return result;
	}
	private static void log_purchase(string pid,string type,float price,string currency){
		if (_javaObject != null)
			_javaObject.Call("logPurchase", pid, type, price, currency);
	}

#endregion
	

	//=====================================================
	//receive from android
	public void onAdClicked(string param)
	{
		Debug.LogWarning("AdsDelegate::onAdClicked: " + param);
		// Iterates a copy because a matched FAdsListener removes itself from adsListeners during
		// the loop, which would break enumeration of the live list.
		var listeners = adsListeners.ConvertAll(it => it);
		foreach (var listener in listeners)
		{
			// Substring match: a listener for "box1" fires for the parameter {"adSite":"box1"}
			// regardless of case.
			if (param.IndexOf(listener.AdSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				listener.OnAdClicked(param);
			}
		}
	}

	public void onAdClosed(string param)
	{
		Debug.LogWarning("AdsDelegate::onAdClosed: " + param);
		// Only a callback for the tracked site hides the loading panel; callbacks for other sites,
		// such as the banner, leave it shown.
		if (currLoadingSite.Length > 0 && param.IndexOf(currLoadingSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			currLoadingSite = "";
			PanelBase<LoadingPanel>.Instance.Hide();
		} 

		var listeners = adsListeners.ConvertAll(it => it);
		foreach (var listener in listeners)
		{
			if (param.IndexOf(listener.AdSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				listener.OnAdClosed(param);
			}
		}
	}

	public void onAdImpressed(string param)
	{
		Debug.LogWarning("AdsDelegate::onAdImpressed: " + param);	
		var listeners = adsListeners.ConvertAll(it => it);
		foreach (var listener in listeners)
		{
			if (param.IndexOf(listener.AdSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				listener.OnAdImpressed(param);
			}
		}
	}

	public void onAdPlayCompleted(string param)
	{
		Debug.LogWarning("AdsDelegate::onAdPlayCompleted: " + param);

		if (currLoadingSite.Length > 0 && param.IndexOf(currLoadingSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			// A completed play on any tracked site except "pass" is logged as an IncentiveAds
			// event before the site is cleared.
			if (currLoadingSite == "help" || currLoadingSite == "hidden" || currLoadingSite == "box1" || currLoadingSite == "box2")
			{
				LogEvent(currLoadingSite, "IncentiveAds");
			}

			currLoadingSite = "";
			PanelBase<LoadingPanel>.Instance.Hide();
		} 
		
		var listeners = adsListeners.ConvertAll(it => it);
		foreach (var listener in listeners)
		{
			if (param.IndexOf(listener.AdSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				listener.OnAdPlayCompleted(param);
			}
		}
	}

	public void onAdShowFailed(string param)
	{
		Debug.LogWarning("AdsDelegate::onAdShowFailed: " + param);
		if (currLoadingSite.Length > 0 && param.IndexOf(currLoadingSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			currLoadingSite = "";
			PanelBase<LoadingPanel>.Instance.Hide();
		} 
		var listeners = adsListeners.ConvertAll(it => it);
		foreach (var listener in listeners)
		{
			if (param.IndexOf(listener.AdSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				listener.OnAdShowFailed(param);
			}
		}
	}

	/// <summary>
	/// TestAdsPanel出现的回调事件
	/// </summary>
	public void onShowTestAdsPanel(string adSite)
	{
		Debug.Log("AdsDelegate: onShowTestAdsPanel " + adSite);
		// Sites containing "Banner" open the banner test panel; every other site opens the ad test
		// panel with the site name.
		if (adSite.IndexOf("Banner", System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			PanelBase<BannerPanel>.Instance.Show();
		}
		else
		{
			PanelBase<AdsPanel>.Instance.Show(adSite);
		}		
	}

	public void onChangeVisiblilityTestAdsPanel(string adSiteVisibility)
	{
		Debug.Log("AdsDelegate: onChangeVisiblilityTestAdsPanel " + adSiteVisibility);
		// Expects "site:number": "Banner:1" hides the banner panel and any other number shows it.
		// A missing colon or a non-integer part throws, and non-banner sites are ignored.
		string[] adAndVisibility = adSiteVisibility.Split(':');
		var adSite = adAndVisibility[0];
		int visibility = int.Parse(adAndVisibility[1]);

		if (adSite.IndexOf("Banner", System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			if (visibility == 1)
			{
				PanelBase<BannerPanel>.Instance.Hide();
			}
			else
			{
				PanelBase<BannerPanel>.Instance.Show();
			}
		}
	}
}

/// <summary>
/// One-shot listener: the first close, completion or failure for its site invokes the callback and
/// unregisters it. If a rewarded ad reports completion and then closing, only Completed is
/// delivered, because the listener is already gone when the close arrives.
/// </summary>
class FAdsListener : IAdsListener
{
	private readonly System.Action<AdsResult> callback;
	private readonly string adSite;

	public FAdsListener(string adSite, System.Action<AdsResult> callback)
	{
		this.adSite = adSite;
		this.callback = callback;
	}
	
	public string AdSite => adSite;
	public void OnAdAvailable(string param){}
	public void OnAdClicked(string param){}

	public void OnAdClosed(string param)
	{
		if (param.IndexOf(adSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			callback?.Invoke(AdsResult.Closed);
			AdsManager.RemoveListeners(this);
		}
	}

	public void OnAdImpressed(string param){}

	public void OnAdPlayCompleted(string param)
	{
		if (param.IndexOf(adSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			callback?.Invoke(AdsResult.Completed);
			AdsManager.RemoveListeners(this);
		}
	}

	public void OnAdShowFailed(string param)
	{
		if (param.IndexOf(adSite, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			callback?.Invoke(AdsResult.Failed);
			AdsManager.RemoveListeners(this);
		}
	}
}
