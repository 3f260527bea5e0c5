/*
 * Shows a level's replay screen with its title, scene art and a description key chosen by
 * IsRepeatOver. It builds the level model under root, hides the ball, cube and pan, and pops the
 * model while raising it. Replay hides the panel, runs the callback, then logs the level id.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ReplayPanel : PanelBase<ReplayPanel>
{
    public Transform root;
    public Image bg;
    public Image part;
    public Text title;
    public Text desc;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    Level theLevel;
    Action onReplay;

    public void Show(Level level, Action onReplay)
    {
        Show();

        theLevel = level;
        this.onReplay = onReplay;

        title.text = level.Title;
        bg.overrideSprite = level.Theme.SceneBg;
        part.overrideSprite = level.Theme.ScenePart;
        desc.text = level.IsRepeatOver ? "IDS_ReplayNoFragDesc" : "IDS_ReplayDesc";

        FbxObject fbxObj = FbxObject.CreateFbxObject(level, root);
        fbxObj.ball.gameObject.SetActive(false);
        fbxObj.ball.Cube.gameObject.SetActive(false);
        fbxObj.pan.SetActive(false);
        fbxObj.pan2.SetActive(true);
        fbxObj.mod.gameObject.SetActive(true);
        // Scale steps take 0.15 + 0.25 = 0.4 s, the same length as the rise, so both end together.
        DOTween.Sequence()
            .Append(fbxObj.mod.DOScale(1.3f, 0.15f))
            .Append(fbxObj.mod.DOScale(1.1f, 0.25f));
            fbxObj.mod.DOLocalMoveY(2.5f, 0.4f);
    }

    public void OnReplayClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Hide();
        onReplay?.Invoke();
        AdsManager.LogEvent(theLevel.Id.ToString(), "LevelRepeat");
    }

}
