/*
 * Runs the in-game HUD for one level. UpdateUI resets per-level state and the ad positions when a
 * level is loaded, and ReadyNewbies then decides on the rate-us panel, the small ad or the newbie
 * hand, and later the reward box button. While the game state is Start, Update polls the remaining
 * cube children to offer help, reveal the skip button, place a tip effect on a remaining box and
 * finish the level at zero. Banner visibility follows whether the panel is running, unless NoAds
 * was bought, and is refreshed on enter, on exit and every 30 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : PanelBase<GamePanel>
{

    public Image bgImage, partImage;
    public Text levelText;
    public AdsButton helpBtn;
    public Button skipBtn, homeBtn, boxBtn;
    public Image homeNew;
    public NewbieHandAnimate newbieHand;
    public List<GameObject> debugObjects;
    public GameObject miniAds;
    public GameObject progInfo;
    public Text currLv, nextLv;

    /// <summary>
    /// Starts true for each panel instance and is cleared the first time the small ad is created.
    /// </summary>
    bool isFirstGameToday = true;
    Level theLevel;
    bool isHelped;
    /// <summary>
    /// Counts seconds toward showing the skip button; -1 means the button has already been shown
    /// for this level.
    /// </summary>
    float readySkipTick;
    Settle boxSettle;
    /// <summary>
    /// Static, so the rate-us panel appears at most once per run, across panel instances.
    /// </summary>
    static bool hasShowRateus;

    bool isBackHome
    {
        get { return GameControl.Instance.isBackHome; }
    }

    public FbxObject fbx
    {
        get { return GameControl.Instance.fbx; }
    }

    // Use this for initialization
    void Start()
    {
        homeNew.gameObject.SetActive(false);
        // Unsubscribed in OnDestroy, so purchases made later do not reach a destroyed panel.
        IAPManager.Instance.OnIapPurchased += OnIapPurchased;
        foreach (var item in debugObjects)
        {
            GameObject.Destroy(item);
        }
        // First refresh after 1 s, then every 30 s.
        InvokeRepeating(nameof(UpdateBanner), 1, 30);
    }

    private void OnDestroy()
    {
        IAPManager.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void OnIapPurchased(IapId id)
    {
        // Hides the banner at once when NoAds is bought instead of waiting for the next periodic
        // refresh.
        if (IapIds.NoAds.Equals(id))
            AdsManager.ChangeVisibility("Banner", AdVisibility.Hidden);
    }

    public void UpdateBanner()
    {
        // No banner changes before the cache is loaded or once NoAds is owned.
        if (Caches.info == null || Caches.info.IApPurchases.Contains(IapIds.NoAds))
            return;
        if (isRunning)
            AdsManager.ChangeVisibility("Banner", AdVisibility.Visibility);
        else
            AdsManager.ChangeVisibility("Banner", AdVisibility.Hidden);
    }

    protected override void OnEnter()
    {
        AudioManager.PlayMusic("Sound/music002");
        miniAds.gameObject.SetActive(true);
        UpdateBanner();
    }

    protected override void OnExit()
    {
        AudioManager.PlayMusic("Sound/music001");
        miniAds.gameObject.SetActive(false);
        GameControl.Instance.DestroyLastPassEffect();
        UpdateBanner();
    }

    public void UpdateUI(Level level)
    {
        theLevel = level;
        // The home button appears only after the newbie level is recorded in ArchLevels.
        homeBtn.gameObject.SetActive(Caches.info.ArchLevels.Contains(Levels.NewbieLevel));
        bgImage.overrideSprite = level.Theme.SceneBg;
        partImage.overrideSprite = level.Theme.ScenePart;
        levelText.text = level.Title;
        isHelped = false;
        readySkipTick = 0;
        helpBtn.gameObject.SetActive(false);
        skipBtn.gameObject.SetActive(false);
        boxBtn.gameObject.SetActive(false);
        progInfo.gameObject.SetActive(theLevel.IsNormal);
        // Index is zero-based, so Index 0 shows "1" and "2".
        currLv.text = (theLevel.Index + 1).ToString();
        nextLv.text = (theLevel.Index + 2).ToString();
        // Resets the tip timer and the box count it watches, so Update starts the tip logic fresh
        // for the new level.
        readyShowHelpLight = 0;
        lastBoxNum = 0;
        AdsManager.ReadyAtPosition("help");
        AdsManager.ReadyAtPosition("hidden");
        AdsManager.ReadyAtPosition("pass");
        boxSettle = Settles.SettleMail(theLevel);
    }

    public void ReadyNewbies()
    {
        if (!hasShowRateus && theLevel.Id == Levels.RateusLevel && !Caches.info.ArchLevels.Contains(theLevel.Id))
        {
            hasShowRateus = true;
            RateusPanel.Instance.Show();
        }
        var smallAdLevel = Levels.GetLevel(29);
        var newbieLevel = Levels.GetLevel(Levels.NewbieLevel);
        // After level 29 is finished, the small ad shows on this instance's first normal level and
        // then every ninth level. If level 29 has Index k, that means Index k+1, k+10, k+19. C# %
        // keeps the sign, so earlier levels never give 1.
        if (theLevel.IsNormal && smallAdLevel.IsFinished && (isFirstGameToday || (theLevel.Index - smallAdLevel.Index) % 9 == 1))
        {
            Singleton.Instance.m_SmallAdMgr.CreateSmallAd(miniAds);
            newbieHand.Show(false);
            isFirstGameToday = false;
        }
        else if (!newbieLevel.IsFinished)
        {
            newbieHand.Show(true);
        }
        int id = theLevel.Id;
        // Captures the level id so the delayed callback does nothing if another level was loaded
        // or the game left Start within the 3 seconds.
        this.Invoke(3, () =>
        {
            if (theLevel == null || id != theLevel.Id || GameControl.Instance.GameState != GameState.Start)
                return;
            boxBtn.gameObject.SetActive(boxSettle != null && boxSettle.type != DropType.None);
            if (boxBtn.gameObject.activeSelf)
                boxBtn.GetComponent<Animator>().Play("buttonbox_appear");
        });
    }

    public void HideNewbieHand()
    {
        newbieHand.Hide();
        // Walks backward while destroying, which also clears any small ad placed under miniAds.
        for (int i = miniAds.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(miniAds.transform.GetChild(i).gameObject);
        }
    }

    public void OnHelpClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        isHelped = true;
        helpBtn.gameObject.SetActive(false);
        ShowHelpBall();
        AdsManager.LogEvent(theLevel.Id.ToString(), "HelpClicked");
        // Records that the one free help was used; later helps then need an ad.
        if (helpBtn.IsFree)
        {
            AdsManager.LogEvent(theLevel.Id.ToString(), "FreeHelpClicked");
            Caches.info.IsFreeHelped = true;
            Caches.Save();
        }
    }

    public void OnSkipClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        GameControl.Instance.OnGameFinished();
    }

    void ShowHelpBall()
    {
        // Returns when help balls already exist, so repeated clicks do not stack more balls.
        if (fbx == null || fbx.helpBalls.Count > 0)
            return;
        var cube = fbx.ball.Cube;
        for (int i = 0; i < theLevel.HelpBallNum; i++)
        {
            var ball = Instantiate(fbx.ball, fbx.ball.transform.parent, false);
            var pos = Vector3.zero;
            // Each ball goes over a random remaining cube at the original ball's height, or at x
            // and z zero if no cube is left. The clones share the original's Cube, DrawLine and
            // Lines references.
            if (cube.transform.childCount > 0)
                pos = cube.transform.GetChild(UnityEngine.Random.Range(0, cube.transform.childCount)).transform.localPosition;
            pos.y = fbx.ball.transform.localPosition.y;
            ball.transform.localPosition = pos;
            ball.Cube = fbx.ball.Cube;
            ball.DrawLine = fbx.ball.DrawLine;
            ball.Lines = fbx.ball.Lines;
            fbx.helpBalls.Add(ball);
        }
    }

    public void OnHomeClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        // isBackHome is false after a level is started from the handbook, so the button returns
        // there instead.
        if (isBackHome)
        {
            HomePanel.Instance.Show(theLevel.ThemeId);
        }
        else
        {
            HandBookPanel.Instance.Show(theLevel.ThemeId, theLevel.Id, true);
        }
    }

    public void OnBoxClicked()
    {

        AudioManager.PlayEffect("Sound/sound001");
        if (GameControl.Instance.GameState != GameState.Start)
            return;
        BoxPanel.Instance.Show(BoxType.Mail, "box1", boxSettle, () =>
        {
            boxBtn.gameObject.SetActive(false);
        });
    }

    public void OnBackLastLevelClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (GameControl.Instance.GameState != GameState.Start)
            return;
        GameControl.Instance.ChooseLevel(GameControl.Instance.theLevel.Id - 1, true);
    }

    public void OnGoNextLevelClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (GameControl.Instance.GameState != GameState.Start)
            return;
        GameControl.Instance.OnGameFinished();
    }

    public void OnResetClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        if (GameControl.Instance.GameState != GameState.Start)
            return;
        // Replaces the whole cache with a new CacheInfo and saves it. theLevel is cleared before
        // level 1 is chosen.
        Caches.info = new CacheInfo();
        Caches.Save();
        GameControl.Instance.theLevel = null;
        GameControl.Instance.ChooseLevel(1, false);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameControl.Instance == null || GameControl.Instance.GameState != GameState.Start || fbx == null)
            return;

        if (boxBtn.gameObject.activeSelf)
        {
            var anim = boxBtn.GetComponent<Animator>();
            var info = anim.GetCurrentAnimatorStateInfo(0);
            // Once the appear clip has played through once, switches to the "buttonbox" state.
            if (info.normalizedTime >= 1 && info.IsName("buttonbox_appear"))
                anim.Play("buttonbox");
        }

        if (helpBtn != null && theLevel != null && theLevel.HelpTime > 0 && fbx.helpBalls.Count == 0)
            if (!isHelped && !helpBtn.gameObject.activeSelf)
                if (fbx.ball.CubeRemains <= theLevel.HelpTime)
                {
                    // When the free help is used and NoAds is not owned, the ad button shows only
                    // if a help ad is ready. Otherwise isHelped is set, which gives up help for
                    // this level but still starts the skip and tip timers.
                    if (Caches.info.IsFreeHelped && !Caches.info.IApPurchases.Contains(IapIds.NoAds))
                    {
                        if (AdsManager.AvailableAtPosition("help"))
                        {
                            helpBtn.gameObject.SetActive(true);
                            helpBtn.IsEnable = true;
                            helpBtn.IsFree = false;
                        }
                        else
                        {
                            isHelped = true;
                        }
                    }
                    else
                    {
                        helpBtn.gameObject.SetActive(true);
                        helpBtn.IsEnable = true;
                        helpBtn.IsFree = true;
                    }
                }

        int num = fbx.ball.Cube.transform.childCount;

        // After help, once one or no cube child remains, the skip button shows after 5 seconds.
        if (isHelped && !skipBtn.gameObject.activeSelf && readySkipTick >= 0 &&
            GameControl.Instance.GameState == GameState.Start && num <= 1)
        {
            readySkipTick += Time.deltaTime;
            if (readySkipTick >= 5)
            {
                skipBtn.gameObject.SetActive(true);
                readySkipTick = -1;
            }
        }

        // With help used and 1 to 5 boxes left, a tip appears after 5 seconds with no change in
        // box count. Any change restarts the wait. Setting the timer to -1 stops it until
        // OnBoxTriggered resets it.
        if (isHelped && num > 0 && num <= 5)
        {
            if (readyShowHelpLight >= 0)
            {
                if (lastBoxNum != num)
                {
                    lastBoxNum = num;
                    readyShowHelpLight = 0;
                }
                readyShowHelpLight += Time.deltaTime;
                if (readyShowHelpLight >= 5)
                {
                    readyShowHelpLight = -1;
                    var box = fbx.ball.Cube.transform.GetChild(UnityEngine.Random.Range(0, num));
                    var effect = (Transform)Reses.Instantiate("effect/Prefabs/eff_Tips");
                    // The effect's scale follows the ball's collider radius: radius 0.5 gives
                    // scale 1, and radius 0.25 gives 0.5.
                    effect.localScale = Vector3.one * fbx.ball.GetComponent<SphereCollider>().radius / 0.5f;
                    effect.name = "eff_Tips";
                    effect.SetParent(box, false);
                    readyShowHelpLight = -1;
                }
            }
        }

        // The level ends as soon as the cube has no children left.
        if (num == 0)
        {
            GameControl.Instance.OnGameFinished();
        }
    }

    float readyShowHelpLight;
    int lastBoxNum;
    public void OnBoxTriggered(Transform box)
    {
        // Only a box carrying the tip effect as its first child counts. It restarts the 5-second
        // tip timer at the current box count, so the next tip can appear.
        if (box.childCount == 0 || box.GetChild(0).name != "eff_Tips")
            return;
        readyShowHelpLight = 0;
        lastBoxNum = fbx.ball.Cube.transform.childCount;
    }

}
