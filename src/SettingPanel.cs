/*
 * Settings popup that opens with a vertical stretch-and-settle animation and hides itself 5
 * seconds after the last interaction. It toggles sound through the PlayerPrefs "Sound" key and
 * refreshes the sound icon when an in-app purchase completes. lastTick is the time of the last
 * interaction, with 0 meaning no timeout is running. showTick is the animation clock, with a
 * negative value meaning idle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour {
    public GameObject root;
    public Button sound;
    public Button recoveryAds;
    public Button gameCenter;

    private float lastTick;
    private float stretchTime = 0.15f;
    private float settleTime = 0.1f;
    private float showTick;

    private void Start()
    {
        lastTick = 0;
        root.SetActive(false);
        recoveryAds.gameObject.SetActive(false);
        gameCenter.gameObject.SetActive(false);

        // Subscribed here and removed in OnDestroy, so a destroyed panel is not called by
        // IAPManager.
        IAPManager.Instance.OnIapPurchased += OnIapPurchased;
    }

    private void OnDestroy()
    {
        IAPManager.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void OnIapPurchased(IapId id)
    {
        UpdateUI();
    }

    private void Update()
    {
        // Example: Show at time 10 hides the panel once Time.time passes 15. Each button handler
        // except the no-ads one resets lastTick, restarting the countdown.
        if(lastTick > 0 && Time.time > lastTick + 5f)
        {
            Hide();
        }

        if(showTick >= 0)
        {
            showTick += Time.deltaTime;

            // Stretch phase: height goes from 0 to 1.2 over 0.15 s with square-root easing. For
            // example, showTick 0.0375 gives i = 0.25, √i = 0.5 and scale 0.6.
            if (showTick < stretchTime)
            {
                float i = showTick / stretchTime;
                root.transform.localScale = new Vector3(1, Mathf.Lerp(0f, 1.2f, Mathf.Sqrt(i)), 1);
            }
            else if (showTick < stretchTime + settleTime)
            {
                // Settle phase: height eases back from 1.2 to 1 over the next 0.1 s. After 0.25 s
                // in total the clock stops at -1.
                float i = (showTick - stretchTime) / settleTime;
                root.transform.localScale = new Vector3(1f, Mathf.Lerp(1.2f, 1f, Mathf.Sqrt(i)), 1f);
            }
            else
            {
                showTick = -1;
            }
        }
    }

    public void Show()
    {
        root.SetActive(true);
        UpdateUI();
        lastTick = Time.time;
        showTick = 0;

        // Starting at zero height means the first animated frame grows from a flat panel.
        root.transform.localScale = new Vector3(1, 0, 1);
    }

    public void Hide()
    {
        root.SetActive(false);
        lastTick = 0;
        showTick = -1;
    }

    private void UpdateUI()
    {
        // A missing key counts as 1, so sound is on by default.
        if (PlayerPrefs.GetInt("Sound", 1) == 1)
        {
            sound.image.overrideSprite = Resources.Load<Sprite>("UI/btn_music1");
        }
        else
        {
            sound.image.overrideSprite = Resources.Load<Sprite>("UI/btn_music2");
        }
    }

    public void OnSettingClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");

        if (root.activeSelf) Hide();
        else Show();
    }

    public void OnSoundClicked()
    {
        lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");

        // Flips between 1 and 0. The same value is stored and applied as the audio volume.
        int volume = 1 - PlayerPrefs.GetInt("Sound", 1);
        PlayerPrefs.SetInt("Sound", volume);
        AudioManager.Volume = volume;

        UpdateUI();
    }

    public void OnRecoverAdsClicked()
    {
        lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");

        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.RestorePurchases();
    }

    public void OnGameCenterClicked()
    {
        this.lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");
        GameCenterManager.GetInstance().ShowAchievements();
    }

    public void OnGdrpClicked()
    {
        this.lastTick = Time.time;
        AudioManager.PlayEffect("Sound/sound001");
        Application.OpenURL("https://privacy.example/privacy");
    }

    public void OnNoadsClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        NoAdsPanel.Instance.Show();
    }
}
