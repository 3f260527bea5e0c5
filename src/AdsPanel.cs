/*
 * A debug panel that stands in for an ad network. Show sets the ad site and a one-field JSON
 * payload, and each button sends the matching AdsManager callback with that payload. Sites other
 * than "pass" also get a completion button.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class AdsPanel : PanelBase<AdsPanel> {
  public Text title;
  public Button completedBtn;
  public Button faildBtn;

  string param;
  bool isCompleted;

	// Start is called before the first frame update
	void Start () {
		
  }
	
	// Update is called once per frame
	void Update () {
		
  }

  public void Show (string adSite) {
    var isReward = adSite != "pass";
    title.text = (isReward ? "激励" : "插屏") + " - 广告展示模拟\n" + adSite;
    param = "{\"adSite\":\"" + adSite + "\"}";
    completedBtn.gameObject.SetActive (isReward);
    faildBtn.gameObject.SetActive (true);
    // Reset on every showing so that an earlier completion does not carry over.
    isCompleted = false;
    Show ();
  }

  public void OnDisplayClicked () {
    AudioManager.PlayEffect ("Sound/sound001");
    Debug.Log ("OnDisplayClicked");
  }

  public void OnClickedClicked () {
    AudioManager.PlayEffect ("Sound/sound001");
    Debug.Log ("OnClickedClicked");
    AdsManager.Instance.onAdClicked (param);
  }

  public void OnCompletedClicked () {
    AudioManager.PlayEffect ("Sound/sound001");
    Debug.Log ("OnFinishedClicked");
    AdsManager.Instance.onAdPlayCompleted (param);
    // Once completion is reported, only closing or clicking remains.
    completedBtn.gameObject.SetActive (false);
    faildBtn.gameObject.SetActive (false);
    isCompleted = true;
  }

  public void OnClosedClicked () {
    AudioManager.PlayEffect ("Sound/sound001");
    Debug.Log ("OnClosedClicked");
    AdsManager.Instance.onAdClosed (param);
    Hide ();
  }

  public void OnFailedClicked () {
    AudioManager.PlayEffect ("Sound/sound001");
    Debug.Log ("OnFailedClicked");
    AdsManager.Instance.onAdShowFailed (param);
    Hide ();
  }

  public void OnFailedWithoutCallBackClicked () {
    AudioManager.PlayEffect ("Sound/sound001");
    Debug.Log ("OnFailedWithoutCallBackClicked");
    // The panel closes silently unless completion was already reported. In that case the close
    // callback is still sent.
    if (isCompleted) {
      AdsManager.Instance.onAdClosed (param);
    }

    Hide ();
  }
}
