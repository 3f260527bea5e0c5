/*
 * Fills one handbook table cell for a level and handles its buttons. UpdateUI resets both views,
 * then shows either the purchase view for an unbought pay level or the level view. The level
 * view's icon, material and fragment widgets depend on whether the level is finished, opened,
 * unlocked or only partly collected. Clicks route to a replay prompt, direct play or a tip. A
 * completed reward ad adds a temporary fragment, and closing the ad clears temporaries and redraws
 * the cell with the same pay callback.
 */
using System;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class HandBookCell : TableViewCell
{

    public GameObject lvInfo;
    public Text title;
    public Image bg, icon;
    public GameObject choosed;
    public GameObject fragInfo;
    public Image fragIcon;
    public Image fragProgress;
    public Text fragNum;
    public Image fragFinished;
    public AdsButton fragGetBtn;
    public Button fragPlayBtn;
    public GameObject payInfo;
    public Image payBg;
    public Text payTitle, payDesc, payPrice;
    public Image payOff;
    public Button payBtn;
    public Text payUnlockDesc;
    public Image payUnlockBg;

    Level theLevel;
    /// <summary>
    /// Kept so OnGetClicked can redraw the cell without losing the caller's pay callback.
    /// </summary>
    Action<Level> onPayClicked;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateUI(Level level, Action<Level> onPayClicked = null)
    {
        theLevel = level;
        // Both views are hidden before the null check, so a null level leaves an empty cell.
        lvInfo.SetActive(false);
        payInfo.SetActive(false);
        this.onPayClicked = onPayClicked;
        if (level == null)
            return;
        // Free levels and pay levels whose IAP is already owned use the level view; any other pay
        // level falls through to the purchase view.
        if (!level.IsPay || Caches.info.IApPurchases.Contains(theLevel.PayIapId))
        {
            lvInfo.SetActive(true);
            title.text = level.Title;
            fragInfo.SetActive(false);
            icon.gameObject.SetActive(false);
            title.gameObject.SetActive(false);
            // The background and the question-mark icon are chosen by the level type's integer
            // value.
            bg.overrideSprite = Reses.Load(string.Format("UI/hb_new_di{0}", (int)level.Type));
            choosed.gameObject.SetActive(theLevel.IsOpened);
            // A level that is neither finished nor opened gets the question mark. Otherwise the
            // real icon is drawn plainly when finished and with R.MAT_COLORED when only opened.
            if (!theLevel.IsFinished && !theLevel.IsOpened)
            {
                icon.overrideSprite = Reses.Load(string.Format("UI/hb_wenhao_{0}", (int)level.Type));
                icon.material = icon.defaultMaterial;
            }
            else
            {
                icon.overrideSprite = level.Icon;
                icon.material = theLevel.IsFinished ? icon.defaultMaterial : R.MAT_COLORED;
            }

            if (level.IsNormal || level.IsPay)
            {
                icon.gameObject.SetActive(true);
                title.gameObject.SetActive(true);
            }
            else if (level.IsHidden)
            {
                // Every fragment child is hidden first, so each branch below turns on only the
                // widgets it needs.
                foreach (Transform c in fragInfo.transform)
                {
                    c.gameObject.SetActive(false);
                }
                int num = level.Fragment.Num;
                fragProgress.fillAmount = level.Fragment.Progress;
                if (level.IsFinished)
                {
                    icon.gameObject.SetActive(true);
                    title.gameObject.SetActive(true);
                }
                else if (level.IsUnlocked)
                {
                    fragInfo.SetActive(true);
                    fragIcon.gameObject.SetActive(true);
                    fragIcon.overrideSprite = level.Fragment.Icon;
                    fragFinished.gameObject.SetActive(true);
                    fragPlayBtn.gameObject.SetActive(true);
                }
                else
                {
                    if (num == 0)
                    {
                        icon.gameObject.SetActive(true);
                        icon.material = icon.defaultMaterial;
                        title.gameObject.SetActive(true);
                    }
                    else if (num == level.Fragment.Max - 1)
                    {
                        fragInfo.SetActive(true);
                        fragIcon.gameObject.SetActive(true);
                        fragIcon.overrideSprite = level.Fragment.Icon;
                        fragNum.gameObject.SetActive(true);
                        fragNum.text = level.Fragment.ProgressString;
                        fragGetBtn.gameObject.SetActive(true);
                        fragProgress.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        fragInfo.SetActive(true);
                        fragIcon.gameObject.SetActive(true);
                        fragIcon.overrideSprite = level.Fragment.Icon;
                        fragNum.gameObject.SetActive(true);
                        fragNum.text = level.Fragment.ProgressString;
                        title.gameObject.SetActive(true);
                        fragProgress.transform.parent.gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            payInfo.SetActive(true);
            payBg.overrideSprite = theLevel.PayBg;
            payTitle.text = theLevel.PayTitle;
            payDesc.text = theLevel.PayDesc;
            payTitle.color = payDesc.color = theLevel.PayColor;
            payOff.gameObject.SetActive(theLevel.PayOff);
            payPrice.text = theLevel.PayIapId.Price;
            payUnlockDesc.text = "";
            payUnlockBg.gameObject.SetActive(false);
            var theme = Themes.GetTheme(theLevel.ThemeId);
            // The buy button shows only if the theme is unlocked or itself needs paying. Otherwise
            // the unlock hint is formatted with 0 and the localized theme name.
            var hasTheme = theme.IsUnlocked || theme.IsNeedPay;
            payBtn.gameObject.SetActive(hasTheme);
            if (!hasTheme)
            {
                payUnlockDesc.text = string.Format(Reses.LocalString("IDS_PayLevelUnlockDesc"), 0, Reses.LocalString(theme.Name));
                payUnlockBg.gameObject.SetActive(true);
            }
        }
    }

    public void OnCellClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnCellClicked" + theLevel.Id + " " + theLevel.IsOpened + " " + theLevel.IsFinished);
        // Finished levels ask through the replay panel before playing. Opened levels play at once.
        // Hidden levels that are neither show their tip string. Anything else ignores the click.
        if (theLevel.IsFinished)
        {
            ReplayPanel.Instance.Show(theLevel, () =>
            {
                PlayLevel();
            });
        }
        else if (theLevel.IsOpened)
        {
            PlayLevel();
        }
        else if (theLevel.IsHidden)
        {
            TipsPanel.Instance.Show(theLevel.TipString, this.gameObject);
        }
    }

    void PlayLevel()
    {
        GameControl.Instance.ChooseLevel(theLevel.Id, false);
        // Clearing isBackHome makes the game panel's home button reopen the handbook rather than
        // the home panel.
        GameControl.Instance.isBackHome = false;
        HandBookPanel.Instance.Hide();
        HomePanel.Instance.Hide();
    }

    public void OnGetClicked(AdEvent e)
    {
        Debug.Log("OnGetClicked " + theLevel.Id + " " + e);
        switch (e)
        {
            case AdEvent.Completed:
                // Adds one temporary fragment for this level's fragment id when the ad completes.
                Caches.info.AddTempFragment(theLevel.FragmentId, 1);
                break;
            case AdEvent.CompletedClosed:
                // On close, the temporaries are cleared and the cell is redrawn, so its fragment
                // count and buttons reflect the new state.
                Caches.info.ClearTemps();
                UpdateUI(theLevel, onPayClicked);
                break;
        }
    }

    public void OnPlayClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Debug.Log("OnPlayClicked" + theLevel.Id + " " + theLevel.IsOpened + " " + theLevel.IsFinished);
        GameControl.Instance.ChooseLevel(theLevel.Id, false);
        GameControl.Instance.isBackHome = false;
        HandBookPanel.Instance.Hide();
        HomePanel.Instance.Hide();
    }

    public void OnPayClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        // The caller is notified before the purchase of the level's IAP is started.
        onPayClicked?.Invoke(theLevel);
        IAPManager.Instance.BuyProductID(theLevel.PayIapId);
    }

}
