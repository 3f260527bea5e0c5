/*
 * Level-end result panel with three layouts: a finished state when nothing dropped, a first-drop
 * layout with plain and doubled reward buttons, and a fragment-progress layout with an ad reward
 * and a skip. Show must be called first, because every handler reads the stored level, settle and
 * callback. Ad buttons report AdEvents. Completed adds the drops as temporary fragments and
 * records any free use. CompletedClosed clears the temporaries and runs the reward animation. The
 * panel then closes and either invokes the callback or opens the handbook or the challenge view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SettlePanel : PanelBase<SettlePanel> {
    public Text title;
    public GameObject firstDropInfo;
    public Image firstFragIcon;
    public Button firstRewardBtn;
    public Text firstRewardTxt;
    public AdsButton firstDoubleBtn;
    public AdsButton firstOkBtn;
    public GameObject dropInfo;
    public Image fragBg;
    public Image fragIcon;
    public Image fragProg;
    public Text fragNum;
    public GameObject fragFinished;
    public GameObject rewardInfo;
    public AdsButton rewardBtn;
    public AdsButton skipBtn;
    public Text skipTxt;
    public GameObject challengeInfo;
    public GameObject finishedInfo;
    public AdsButton finishedBtn;

    /// <summary>
    /// Continuation run when the panel closes through the normal paths.
    /// </summary>
    private Action callback;
    private Settle theSettle;
    private Level theLevel;

    void Start () {
        
    }
	
	void Update () {
		
	}

    public void Show(Level level, Settle settle, Action action)
    {
        Show();

        this.theLevel = level;
        this.theSettle = settle;
        this.callback = action;

        title.text = "IDS_Congratulations";
        finishedInfo.SetActive(settle.type == DropType.None);
        // The finish button is free on a first play. The skip button is free when the level does
        // not show ads.
        finishedBtn.IsFree = settle.isFirstPlay;
        firstDropInfo.SetActive(settle.type != DropType.None && settle.isFirstDrop);
        dropInfo.SetActive(settle.type != DropType.None && !settle.isFirstDrop);
        skipBtn.IsFree = !level.IsShowAd;
        // With no drop, the method stops here and settle.drops is never read.
        if (settle.type == DropType.None) return;

        // The first drop's item level supplies the title, the fragment icon and the progress.
        Level dropLevel = Items.GetItem(settle.drops.Front()).Level;
        title.text = string.Format(Reses.LocalString("IDS_TitleGet"), Reses.LocalString(dropLevel.Title));
        if(settle.isFirstDrop)
        {
            firstFragIcon.gameObject.SetActive(true);
            firstFragIcon.overrideSprite = dropLevel.Fragment.Icon;

            firstDoubleBtn.gameObject.SetActive(this.theLevel.IsShowDouble);
            firstDoubleBtn.IsFree = !Caches.info.IsFreeDoubled;
            // The plain reward button hides only when the double button is both visible and free.
            // Example: IsShowDouble true and free double unused → only the double button is shown.
            firstRewardBtn.gameObject.SetActive(!firstDoubleBtn.gameObject.activeSelf || !firstDoubleBtn.IsFree);

            // When doubling is offered, the plain button's image is fully transparent and its text
            // half-faded, so it reads as the secondary choice.
            firstRewardBtn.image.color = this.theLevel.IsShowDouble ? new Color(1f, 1f, 1f, 0f) : Color.white;
            firstRewardTxt.color = this.theLevel.IsShowDouble ? new Color(0.9647059f, 0.9098039f, 1f, 0.5f) : new Color(0.31764707f, 0.28235295f, 0.46666667f);

            if (this.theLevel.IsShowDouble) title.text = string.Format(Reses.LocalString("IDS_TitleDoubleGet"), Reses.LocalString(dropLevel.Title));
        }
        else
        {
            rewardInfo.SetActive(true);
            challengeInfo.SetActive(false);

            fragIcon.overrideSprite = dropLevel.Fragment.Icon;
            fragNum.gameObject.SetActive(true);
            fragNum.text = dropLevel.Fragment.ProgressString;
            fragProg.fillAmount = dropLevel.Fragment.Progress;
            fragFinished.SetActive(false);

            rewardBtn.IsFree = !Caches.info.IsFreeReceived;
            // Skipping is offered only when the reward needs an ad, that is when the free reward
            // has already been used.
            skipBtn.gameObject.SetActive(!rewardBtn.IsFree);
            skipTxt.text = settle.isFirstPlay ? "IDS_Next" : "IDS_No";
        }
    }

    public void OnFirstRewardClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        // The plain reward is one fragment flight with no delay.
        OnFirstRewardFinish(1, 0);
    }

    public void OnFirstDoubleEvent(AdEvent e)
    {
        switch(e)
        {
            case AdEvent.Completed:
                // Completed arrives before CompletedClosed. The temporaries added here are cleared
                // in OnFirstRewardFinish once the ad closes.
                Caches.info.AddTempFragment(theSettle.drops);

                // The free double is consumed once and saved immediately.
                if (firstDoubleBtn.IsFree)
                {
                    Caches.info.IsFreeDoubled = true;
                    Caches.Save();
                }
                break;
            case AdEvent.CompletedClosed:
                // The doubled reward flies two fragments, starting after 0.55 s.
                OnFirstRewardFinish(2, 0.55f);
                break;
        }
    }

    /// <summary>
    /// Launches num flights, flight i starting at delay + i × 0.25 s. Example with num 2 and delay
    /// 0.55: flights start at 0.55 s and 0.80 s with jump powers 3 and 2.
    /// </summary>
    public void OnFirstRewardFinish(int num, float delay)
    {
        Caches.info.ClearTemps();

        for (int i = 0; i < num; ++i)
        {
            // The for-loop variable is shared across iterations, so each closure needs its own
            // copy to see the right index.
            int idx = i;
            this.Invoke(delay + i * 0.25f, () =>
            {
                firstFragIcon.gameObject.SetActive(false);
                var clone = Instantiate(firstFragIcon.gameObject, this.transform, false);
                clone.SetActive(true);
                clone.GetComponent<Image>().overrideSprite = firstFragIcon.overrideSprite;
                Destroy(clone.GetComponent<Animator>());
                DOTween.Sequence()
                    .Append(clone.transform.DOJump(GamePanel.Instance.homeBtn.transform.position, 3 - idx, 1, 0.65f, false))
                    .Join(clone.transform.DOScale(0.1f, 0.65f))
                    .OnComplete(() =>
                    {
                        Destroy(clone);
                        // Only the last flight continues the flow, so the panel closes once.
                        if (idx == num - 1)
                        {
                            // A single plain reward on an ad-showing level hands over to
                            // firstOkBtn's ad instead of closing.
                            if (num == 1 && this.theLevel.IsShowAd)
                            {
                                firstOkBtn.OnPlayAds();
                            }
                            else
                            {
                                this.Hide();
                                // The newbie level on its first play opens the handbook instead of
                                // running the callback.
                                if (this.theLevel.Id == Levels.NewbieLevel && this.theSettle.isFirstPlay)
                                {
                                    HandBookPanel.Instance.Show();
                                }
                                else
                                {
                                    this.callback?.Invoke();
                                }
                            }
                        }
                    });
            });
        }

        // Both buttons hide immediately, before the delayed flights start, so the reward cannot be
        // claimed twice.
        firstRewardBtn.gameObject.SetActive(false);
        firstDoubleBtn.gameObject.SetActive(false);
    }

    public void OnRewardClicked()
    {
    }

    public void OnRewardButtonEvent(AdEvent e)
    {
        switch(e)
        {
            case AdEvent.Completed:
                Caches.info.AddTempFragment(theSettle.drops);

                if (rewardBtn.IsFree)
                {
                    Caches.info.IsFreeReceived = true;
                    Caches.Save();
                }

                // Replays of a level are recorded in RepeatLevels, which AddOnly presumably keeps
                // free of duplicates.
                if (!this.theSettle.isFirstPlay)
                {
                    Caches.info.RepeatLevels.AddOnly(this.theLevel.Id);
                    Caches.Save();
                }
                break;
            case AdEvent.CompletedClosed:
                Caches.info.ClearTemps();
                rewardInfo.SetActive(false);
                var dropLevel = Items.GetItem(this.theSettle.drops.Front()).Level;
                skipBtn.gameObject.SetActive(false);
                // After 0.55 s the bar fills to the new progress over 0.35 s.
                this.Invoke(0.55f, () =>
                {
                    fragProg.DOFillAmount(dropLevel.Fragment.Progress, 0.35f).OnComplete(() =>
                    {
                        fragNum.text = dropLevel.Fragment.ProgressString;
                        // An unlocked level keeps the panel open in its challenge state until
                        // OnChallengeClicked. Otherwise the panel closes 0.75 s later.
                        if (dropLevel.IsUnlocked)
                        {
                            fragNum.gameObject.SetActive(false);
                            fragFinished.SetActive(true);
                            rewardInfo.SetActive(false);
                            challengeInfo.SetActive(true);
                            title.text = "IDS_TitleFragFinish";
                        }
                        else
                        {
                            this.Invoke(0.75f, () =>
                            {
                                this.Hide();
                                this.callback?.Invoke();
                            });
                        }
                    });
                });
                break;
        }
    }

    public void OnChallengeClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        this.Hide();
        var dropLevel = Items.GetItem(this.theSettle.drops.Front()).Level;
        // Opens the handbook at the dropped level's theme and level.
        HandBookPanel.Instance.Show(dropLevel.ThemeId, dropLevel.Id, false);
    }

    public void OnOKClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        this.Hide();
        this.callback?.Invoke();
    }
}
