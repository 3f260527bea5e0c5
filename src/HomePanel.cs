/*
 * Drives the home screen, a page view of themes plus achievement, VIP and offline-box buttons.
 * Show(themeId) picks the theme to jump to. UpdateUI reloads the pages, red dots,
 * purchase-dependent buttons and the box state. It runs on show, on enter, after any IAP purchase,
 * after a box claim and when the box countdown ends. OnCellChanged fills each HomeCell the page
 * view hands over. The click handlers update cached flags and save them before opening other
 * panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : PanelBase<HomePanel>
{
    // UI
    public PageView pageView;
    public Button payBtn;
    public Button achBtn;
    public Button vipBtn;
    public Button boxBtn;
    public Image achNew;
    public Image vipNew;
    public Image vipFlag;
    public Text boxTimer;
    public Animator boxAnimator;

    int theTheme = 1;
    long nextBoxTime = 0;

    void Start()
    {
        // Unsubscribed in OnDestroy so the persistent IAPManager does not call back into a
        // destroyed panel.
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased += OnIapPurchased;
    }

    void OnDestroy()
    {
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void OnIapPurchased(IapId iapId)
    {
        UpdateUI();
    }

    void Awake()
    {
        // Registered in Awake so the listener exists before the first UpdateUI reloads the page
        // view.
        pageView.OnCellChanged.AddListener(OnCellChanged);

        boxAnimator.enabled = false;
    }

    private void Update()
    {
        // nextBoxTime is non-zero only while a countdown runs. The difference is treated as
        // seconds, e.g. 125 shows 2:05.
        if (nextBoxTime > 0)
        {
            long nextSeconds = nextBoxTime - TimeUtils.ToTimeStamp(DateTime.Now);
            if (nextSeconds > 0)
            {
                long minute = nextSeconds / 60;
                long second = nextSeconds % 60;
                boxTimer.text = string.Format("{0}:{1:D2}", minute, second);
            }
            else
            {
                // When time runs out, UpdateUI rechecks the box and either clears nextBoxTime or
                // sets a new target.
                UpdateUI();
            }
        }

    }

    protected override void OnShow()
    {
        UpdateUI();
    }

    public void Show(int themeId)
    {
        // Show runs OnShow and so UpdateUI first, which reloads the pages before Jump below.
        Show();

        // Zero means no theme was requested. NoAds buyers then return to the theme of their
        // current level, if that level exists.
        if (themeId == 0 && Caches.info.IApPurchases.Contains(IapIds.NoAds))
        {
            Level current = Levels.GetLevel(Caches.info.CurrLevel);
            if (current != null)
            {
                themeId = current.ThemeId;
            }
        }

        if (themeId == 0)
        {
            // There is no break, so the last unlocked free theme by index wins. E.g. indexes 0 and
            // 1 unlocked and index 2 locked gives index 1.
            for (int i = 0; i < Themes.Count; i++)
            {
                Theme theme = Themes.GetThemeByIdx(i);
                if (theme.IsUnlocked && !theme.IsNeedPay)
                {
                    themeId = theme.Id;
                }
            }
        }

        theTheme = themeId;
        pageView.Jump(Themes.GetTheme(themeId).Index);
    }

    public void UpdateUI()
    {
        pageView.ReloadData(Themes.Count);

        vipNew.gameObject.SetActive(!Caches.info.IsVipRedTip);

        // 成就页面的红点提示
        achNew.gameObject.SetActive(false);
        foreach (Achievement achievement in Achievements.All)
        {
            // A dot shows for an achievement with all parts done whose id is not yet in AchRedTip.
            if (achievement.CurrParts == achievement.parts.Count && !Caches.info.AchRedTip.Contains(achievement.Id))
            {
                achNew.gameObject.SetActive(true);
                break;
            }
        }

        // 成就界面会修改内购项，因此放到这里刷新
        bool isBuyNoads = Caches.info.IApPurchases.Contains(IapIds.NoAds);
        // Buying NoAds hides the VIP and box buttons and shows the VIP flag instead.
        vipBtn.gameObject.SetActive(!isBuyNoads);
        boxBtn.gameObject.SetActive(!isBuyNoads);
        vipFlag.gameObject.SetActive(isBuyNoads);

        if (boxBtn.gameObject.activeSelf)
        {
            nextBoxTime = 0;
            boxTimer.transform.parent.gameObject.SetActive(false);
            // Three states: a ready box animates and readies the box2 ad position, a pending box
            // shows the timer, otherwise the box stays idle.
            if (Settles.HasOffLineBox())
            {
                boxAnimator.enabled = true;
                AdsManager.ReadyAtPosition("box2");
            }
            else if (Settles.NextOffLineBox() > 0)
            {
                boxTimer.transform.parent.gameObject.SetActive(true);
                nextBoxTime = Settles.NextOffLineBox();
                boxAnimator.enabled = false;
            }
            else
            {
                boxAnimator.enabled = false;
            }
        }
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        UpdateUI();
    }

    public void OnCellChanged(PageViewCell cell, int index)
    {
        if (cell is HomeCell)
        {
            (cell as HomeCell).UpdateUI(Themes.GetThemeByIdx(index));
        }
    }

    public void OnAchievementClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        achNew.gameObject.SetActive(false);
        // Marks every completed achievement as seen so the next UpdateUI keeps the dot off. It
        // saves before opening the achievement panel.
        foreach (Achievement achievement in Achievements.All)
        {
            if (achievement.CurrParts == achievement.parts.Count)
            {
                Caches.info.AchRedTip.AddOnly(achievement.Id);
            }
        }
        Caches.Save();
        PanelBase<AchievePanel>.Instance.Show();
    }

    public void OnNoadsClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        PanelBase<NoAdsPanel>.Instance.Show();
        // Only the first tap clears the VIP dot and saves the flag.
        if (!Caches.info.IsVipRedTip)
        {
            vipNew.gameObject.SetActive(false);
            Caches.info.IsVipRedTip = true;
            Caches.Save();
        }
    }

    public void OnOffLineBoxClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (!Settles.HasOffLineBox())
        {
            PanelBase<TipsPanel>.Instance.Show(Reses.LocalString("IDS_NoBoxTips"), boxBtn.gameObject);
        }
        else
        {
            // The callback appends the claim time to LastBoxTime, saves, and refreshes so the
            // button shows the new box state.
            PanelBase<BoxPanel>.Instance.Show(BoxType.OnLine, "box2", Settles.Settle(1, 100, 0), () =>
            {
                Caches.info.LastBoxTime.Add(TimeUtils.ToTimeStamp(DateTime.Now));
                Caches.Save();
                UpdateUI();
            });
        }
    }

    public void OnPayLevelClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        PanelBase<PayLevelPanel>.Instance.Show();
    }
}
