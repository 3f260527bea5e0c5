using System;
using DG.Tweening;
using UnityEngine;

public enum GameState
{
    Ready,
    Start,
    Finished,
}

public class GameControl : MonoBehaviour
{
    [Serializable]
    public class RigidbodyParams
    {
        public float mass = 1;
        public float drag = 0;
        public float angularDrag = 0.05f;
    }

    [Serializable]
    public class SphereParams
    {
        public RigidbodyParams Rigidbody = new RigidbodyParams();
    }

    public static GameControl Instance;

    public SphereParams sphereParams = new SphereParams();
    public bool isBackHome = true;
    public FbxObject fbx;
    public Level theLevel;
    public GameState GameState;

    GameObject passEffect;

    void Awake()
    {
        Instance = this;
        Debug.Log("App: " + App.Id + " noads: " + App.HasNoAds);
        Levels.Load();
        Themes.Load();
        Items.Load();
        Achievements.Load();
        Trophys.Load();
        IAPManager.Instance.InitializePurchasing();
        Caches.Load();
        AdsManager.IniGSDK();
        Singleton.Instance.m_SmallAdMgr.Init();
    }

    void Start()
    {
        AudioManager.Volume = PlayerPrefs.GetInt("Sound", 1);
        ChooseLevel(Caches.info.CurrLevel, false);
    }

    public void ChooseLevel(int id, bool isDebug)
    {
        Level level = Levels.GetLevel(id);
        Debug.Log("ChooseLevel: " + id + (isDebug ? " (debug)" : ""));
        if (level == null)
            return;

        DestroyLastPassEffect();
        if (fbx != null)
            fbx.DestroySelf();
        theLevel = level;
        fbx = FbxObject.CreateFbxObject(level, transform);
        GameState = GameState.Start;
        Caches.info.CurrLevel = id;
        Caches.Save();

        GamePanel.Instance.Show();
        GamePanel.Instance.UpdateUI(level);
        GamePanel.Instance.ReadyNewbies();
    }

    /// <summary>
    /// 每关只结算一次
    /// </summary>
    public void OnGameFinished()
    {
        if (GameState != GameState.Start)
            return;
        GameState = GameState.Finished;

        Level level = theLevel;
        Settle settle = Settles.Settle(level);

        fbx.ball.gameObject.SetActive(false);
        foreach (var ball in fbx.helpBalls)
            ball.gameObject.SetActive(false);
        fbx.ball.Cube.SetActive(false);
        fbx.pan.SetActive(false);
        fbx.pan2.SetActive(true);
        fbx.mod.gameObject.SetActive(true);
        DOTween.Sequence()
            .Append(fbx.mod.DOScale(1.3f, 0.15f))
            .Append(fbx.mod.DOScale(1.1f, 0.25f));
        fbx.mod.DOLocalMoveY(2.5f, 0.4f);

        passEffect = Reses.Instantiate("effect/Prefabs/eff_pass");
        passEffect.transform.SetParent(fbx.root, false);

        Caches.CheckThemeFragments(level.ThemeId);
        SettlePanel.Instance.Show(level, settle, () =>
        {
            ChooseLevel(Levels.NextNormal(), false);
        });
    }

    public void DestroyLastPassEffect()
    {
        if (passEffect != null)
            Destroy(passEffect);
        passEffect = null;
    }
}
