/*
 * Wraps a UI Button so that a click first tries to run an ad through AdsManager and then, or
 * instead, fires the button's original onClick handlers. InitArgs takes the original handlers out
 * of the Button and puts OnBaseButtonClicked in their place. It also finds the child icon and text
 * that UpdateUI switches between the ad look and the free look. While the component is enabled it
 * is registered as an IAdsListener. Callbacks are filtered by _isDisplaying and adSite, then
 * passed on to OnAdsListener as AdEvent values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class AdsButton : MonoBehaviour, IAdsListener
{
    [Serializable]
    public class AdsButtonEvent : UnityEngine.Events.UnityEvent<AdEvent>
    {

    }

    public AdType adType = AdType.Incentive;

    /// <summary>
    /// Position key given to AdsManager. If it is empty or whitespace, OnPlayAds skips the ad.
    /// Callback parameters are matched against it as a case-insensitive substring.
    /// </summary>
    public string adSite = "";
    /// <summary>
    /// Label shown in place of the ad title while IsFree is true. If it is null or whitespace, the
    /// current text is left as it is.
    /// </summary>
    public string freeTitle;

    public Sprite disableSprite;
    /// <summary>
    /// Sprite taken from the button image in InitArgs. It is put back through overrideSprite when
    /// the button is enabled, or when it is disabled and no disableSprite is set.
    /// </summary>
    private Sprite normalSprite;

    private Image adIcon;
    private Text adTxt;
    private string adTitle;
    private Vector3 adTxtOffset;

    private Button baseButton;
    /// <summary>
    /// The onClick handlers the button had before InitArgs replaced them. They run once an ad
    /// completes, or when the ad is skipped.
    /// </summary>
    private Button.ButtonClickedEvent onBaseButtonEvent;

    public AdsButtonEvent OnAdsListener = new AdsButtonEvent();

    /// <summary>
    /// Set only when OnPlayAds starts an ad. While it is false, IsValidParams rejects every
    /// callback.
    /// </summary>
    private bool _isDisplaying = false;
    /// <summary>
    /// Set by OnAdPlayCompleted so that OnAdClosed reports CompletedClosed instead of Closed.
    /// </summary>
    private bool _isFinished = false;
    private bool _isEnable = true;
    public bool IsEnable
    {
        get
        {
            return _isEnable;
        }

        set
        {
            // The setter refreshes the sprite, material and labels on every assignment, even when
            // the value does not change.
            _isEnable = value;
            UpdateUI();
        }
    }

    private bool _isFree = false;
    public bool IsFree
    {
        get
        {
            return _isFree;
        }

        set
        {
            _isFree = value;
            UpdateUI();
        }
    }

    public string AdSite
    {
        get
        {
            return adSite;
        }
    }

    private void Awake()
    {
        InitArgs();
        // OnEnable calls ReadyAtPosition as well, so the position is requested again on every
        // activation.
        AdsManager.ReadyAtPosition(adSite);
    }

    private void InitArgs()
    {
        // The null check makes this block run once. A second pass would save the already replaced
        // onClick, which holds OnBaseButtonClicked itself, in place of the original handlers.
        if (baseButton == null)
        {
            baseButton = GetComponent<Button>();
            if (baseButton == null)
            {
                return;
            }

            normalSprite = baseButton.image.sprite;
            onBaseButtonEvent = baseButton.onClick;
            baseButton.onClick = new Button.ButtonClickedEvent();
            baseButton.onClick.AddListener(OnBaseButtonClicked);
        }

        if (adIcon == null)
        {
            // Scans direct children only; when several children match, the last one wins.
            // LocalizationText is checked before Text, so its KeyString is kept as the title
            // instead of the displayed text.
            foreach (Transform child in baseButton.transform)
            {
                if (child.GetComponent<Image>() != null)
                {
                    adIcon = child.GetComponent<Image>();
                }
                else if (child.GetComponent<LocalizationText>() != null)
                {
                    var localText = child.GetComponent<LocalizationText>();
                    adTxt = localText;
                    adTxtOffset = child.localPosition;
                    adTitle = localText.KeyString;
                }
                else if (child.GetComponent<Text>() != null)
                {
                    adTxt = child.GetComponent<Text>();
                    adTxtOffset = child.localPosition;
                    adTitle = adTxt.text;
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    private void OnEnable()
    {
        Debug.Log($"AdsButton: OnEnable {adSite}");
        AdsManager.AddListeners(this);
        AdsManager.ReadyAtPosition(adSite);
        _isFinished = false;
        _isDisplaying = false;
        // Restores the enabled look in case an earlier click found no ad available. The listener
        // registration is undone in OnDisable and OnDestroy.
        IsEnable = true;
    }

    private void OnDisable()
    {
        Debug.Log($"AdsButton: OnDisable {adSite}");
        AdsManager.RemoveListeners(this);
        _isFinished = false;
        _isDisplaying = false;
    }

    private void OnDestroy()
    {
        Debug.Log($"AdsButton: OnDestroy {adSite}");
        AdsManager.RemoveListeners(this);
    }

    private void OnBaseButtonClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        OnPlayAds();
    }

    public void OnPlayAds()
    {
        _isFinished = false;
        _isDisplaying = false;
        var isValidPosition = AdsManager.AvailableAtPosition(adSite);
        // The ad is skipped and the original handlers run when: an interstitial is shown after
        // NoAds was bought, the button is free, there is no adSite, or an interstitial has no ad
        // ready. A free incentive button also reports Completed and then CompletedClosed without
        // showing anything.
        if ((adType == AdType.Interstitial && Caches.info.IApPurchases.Contains(IapIds.NoAds))
            || IsFree || string.IsNullOrWhiteSpace(adSite)
            || (adType == AdType.Interstitial && !isValidPosition))
        {
            onBaseButtonEvent?.Invoke();
            if (adType == AdType.Incentive && IsFree)
            {
                OnAdsListener.Invoke(AdEvent.Completed);
                OnAdsListener.Invoke(AdEvent.CompletedClosed);
            }
        }
        else
        {
            if (adType == AdType.Incentive)
            {
                // For example, an incentive button with no ad ready turns disabled, and nothing is
                // shown or invoked for that click.
                IsEnable = isValidPosition;
            }

            if (isValidPosition)
            {
                _isDisplaying = true;
                AdsManager.DisplayAtPosition(adSite, null);
            }
        }
    }

    private void UpdateUI()
    {
        InitArgs();
        Debug.Log("AdsButton::UpdateUI: IsEnable: " + IsEnable + " IsFree: " + IsFree);
        // Enabled uses the normal sprite and the default material. Disabled uses disableSprite if
        // one is set, otherwise it greys the normal sprite with R.MAT_GRAY.
        if (IsEnable)
        {
            baseButton.image.overrideSprite = normalSprite;
            baseButton.image.material = baseButton.image.defaultMaterial;
        }
        else if (disableSprite != null)
        {
            baseButton.image.overrideSprite = disableSprite;
            baseButton.image.material = baseButton.image.defaultMaterial;
        }
        else
        {
            baseButton.image.overrideSprite = normalSprite;
            baseButton.image.material = R.MAT_GRAY;
        }

        if ((adIcon != null) && (adTxt != null))
        {
            if (IsFree)
            {
                adIcon.gameObject.SetActive(false);
                // 广告图片未显示,文字设置水平居中
                adTxt.transform.localPosition = new Vector3(0, adTxtOffset.y, 0);
                if (!string.IsNullOrWhiteSpace(freeTitle))
                {
                    adTxt.text = freeTitle;
                }
            }
            else
            {
                adIcon.gameObject.SetActive(true);
                adTxt.transform.localPosition = adTxtOffset;
                adTxt.text = adTitle;
            }
        }
    }

    bool IsValidParams(string param)
    {
        if (!_isDisplaying)
        {
            return false;
        }

        // Accepts only callbacks whose parameter contains this button's adSite, so ads started by
        // other buttons are ignored.
        var pos = param.IndexOf(adSite, StringComparison.OrdinalIgnoreCase);
        if (pos >= 0)
        {
            return true;
        }

        return false;
    }

    public void OnAdAvailable(string param)
    {

    }

    public void OnAdClicked(string param)
    {

    }

    public void OnAdImpressed(string param)
    {

    }

    public void OnAdShowFailed(string param)
    {
        if (!IsValidParams(param))
        {
            return;
        }

        _isFinished = false;
        _isDisplaying = false;
        // A failed incentive ad does not run the click's action. Other ad types go ahead as if the
        // ad had been skipped.
        if (adType != AdType.Incentive)
        {
            onBaseButtonEvent?.Invoke();
        }
        OnAdsListener.Invoke(AdEvent.Faild);
    }

    public void OnAdClosed(string param)
    {
        if (!IsValidParams(param))
        {
            return;
        }

        // Non-incentive ads that close before completing run the original handlers here. Completed
        // ads already ran them in OnAdPlayCompleted.
        if (!_isFinished && adType != AdType.Incentive)
        {
            onBaseButtonEvent?.Invoke();
        }

        if (_isFinished)
        {
            // After a completed ad the Button component is disabled, so clicks do nothing until
            // other code enables it again.
            baseButton.enabled = false;
            OnAdsListener.Invoke(AdEvent.CompletedClosed);
        }
        else
        {
            OnAdsListener.Invoke(AdEvent.Closed);
        }

        _isFinished = false;
        _isDisplaying = false;
    }

    public void OnAdPlayCompleted(string param)
    {
        if (!IsValidParams(param))
        {
            return;
        }

        _isFinished = true;
        // Runs the original handlers at completion for every ad type, before the close callback
        // arrives.
        onBaseButtonEvent?.Invoke();
        OnAdsListener.Invoke(AdEvent.Completed);
    }
}
