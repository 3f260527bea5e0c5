/*
 * Fills one home-page card from a Theme and handles taps on it. UpdateUI stores the theme, then
 * sets the background, a Spine or static icon, the pay badge, the progress count and an unlock
 * hint, depending on whether the theme is unlocked and needs payment. OnCellClicked reads only the
 * stored theme, so UpdateUI must run on a cell before its click is handled.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HomeCell : PageViewCell
{

    public Image bg;
    public Image icon;
    public SkeletonGraphic spIcon;
    public Text title;
    public Text proNum;
    public GameObject payInfo;
    public Text payPrice;

    public Text unlockDesc;
    public Text unlockNum;
    public Text unlockMax;

    void Start()
    {
        
    }

    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    Theme theTheme;

    public void UpdateUI(Theme theme)
    {
        theTheme = theme;

        bool isLocked = !theme.IsUnlocked;

        title.text = theme.Name;
        // Locked free themes get the shared card_h sprite; locked paid themes and unlocked themes
        // keep their own background.
        bg.overrideSprite = isLocked && !theme.IsNeedPay ? Reses.Load<Sprite>("UI/card_h") : theme.Bg;

        // Cleared first because only some branches below write these texts; otherwise text from an
        // earlier UpdateUI call on this cell would stay.
        unlockDesc.text = "";
        unlockNum.text = "";
        unlockMax.text = "";

        if (!isLocked)
        {
            // Only unlocked themes with a skeleton asset use the Spine icon; Initialize(true)
            // rebuilds the skeleton after the asset swap, before the looping standby animation is
            // set on track 0.
            if (!theme.SpIcon.IsEmpty)
            {
                icon.gameObject.SetActive(false);
                spIcon.gameObject.SetActive(true);
                spIcon.skeletonDataAsset = theme.SpIcon;
                spIcon.Initialize(true);
                spIcon.AnimationState.SetAnimation(0, "standby", true);
            }
            else
            {
                icon.gameObject.SetActive(true);
                spIcon.gameObject.SetActive(false);
                icon.overrideSprite = theme.Icon;
            }
        }
        else
        {
            icon.gameObject.SetActive(true);
            spIcon.gameObject.SetActive(false);
            icon.overrideSprite = theme.Icon;

        }

        payInfo.gameObject.SetActive(isLocked && theme.IsNeedPay);

        // Reset on every call because only the locked free branch grays the icon; without it a
        // gray material would stay after the theme unlocks.
        icon.material = icon.defaultMaterial;

        proNum.transform.parent.gameObject.SetActive(!isLocked);
        proNum.text = string.Format("{0}/{1}", theme.Num, theme.Levels.Count);

        if (isLocked)
        {
            if (theme.IsNeedPay)
            {
                Level firstLevel = theme.Levels[0];
                payPrice.text = firstLevel.PayIapId.Price;
                unlockDesc.text = firstLevel.PayDesc;
            }
            else
            {
                icon.material = R.MAT_GRAY;

                Theme preTheme = Themes.GetTheme(theme.PreId);
                // The hint appears only once the previous theme is unlocked, e.g. preTheme.Num 4
                // and UnlockNeedNum 6 show 4 and /6.
                if (preTheme.IsUnlocked)
                {
                    unlockDesc.text = theme.LockDesc;
                    unlockNum.text = "" + preTheme.Num;
                    unlockMax.text = "/" + theme.UnlockNeedNum;
                }
            }
        }
        else
        {
            foreach (Level level in theme.Levels)
            {
                if (level.IsHidden && level.IsUnlocked && !level.IsFinished)
                {
                    unlockDesc.text = "IDS_GoPayHidden";
                    break;
                }
            }
        }
    }

    public void OnCellClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        // A locked theme that needs no payment only plays the sound.
        if (!theTheme.IsUnlocked)
        {
            if (theTheme.IsNeedPay)
            {
                Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.BuyProductID(theTheme.Levels[0].PayIapId);
            }
        } else {
            PanelBase<HandBookPanel>.Instance.Show(theTheme.Id, 0, false);
        }
    }

}
