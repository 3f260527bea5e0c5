/*
 * Shows the trophy earned from the points of finished achievements, progress toward the next
 * trophy, and a sorted achievement table. UpdateUI recomputes everything. When the trophy changes,
 * it plays the replace animation and effect, then calls itself again after 0.25 s to swap the
 * title and icon. Table cells read their achievement from the list built by the latest UpdateUI.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class AchievePanel : PanelBase<AchievePanel> {
  public Image icon;
  public Text title;
  public Image progress;
  public Text ptsTxt;
  public Text maxPtsTxt;
  public TableView tableView;
  public Animator replaceAnimator;

  Trophy lastTrophy;
  List<Achievement> showingAchs;

  // Start is called before the first frame update
  void Start () {
    replaceAnimator.enabled = false;
  }

  // Update is called once per frame
  void Update () {

  }

  protected override void OnShow () {
    UpdateUI ();
  }

  public void UpdateUI () {
    var score = 0;
    foreach (var e in Achievements.All) {
      if (e.IsFinished) {
        score += e.Score;
      }
    }

    var lastScore = 0;
    Trophy trophy = null;
    // Picks the first trophy whose threshold is above the score, or the last trophy if none is;
    // lastScore is the threshold just below it. With thresholds 10, 30 and 60 and a score of 35,
    // trophy is 60 and lastScore is 30.
    foreach (var e in Trophys.All) {
      trophy = e;
      if (e.Score > score) {
        break;
      }
      lastScore = e.Score;
    }

    if (lastTrophy == null || trophy == lastTrophy) {
      lastTrophy = trophy;
      title.text = trophy.Name;
      icon.overrideSprite = trophy.Icon;
    } else {
      lastTrophy = trophy;
      replaceAnimator.enabled = false;
      replaceAnimator.enabled = true;
      replaceAnimator.Play (0);
      GameObject fx = Reses.Instantiate ("effect/Prefabs/eff_replace_jiangpai");
      fx.transform.SetParent (icon.transform, false);

      this.Invoke (0.25f, UpdateUI);
    }

    ptsTxt.text = string.Format ("{0}/{1}", score, trophy.Score);
    // Continuing that example, the fill is (35-30)/(60-30), about 0.17. Max(1, …) prevents
    // division by zero once every threshold has been passed.
    progress.fillAmount = (score - lastScore) * 1.0f / Mathf.Max (1, trophy.Score - lastScore);

    showingAchs = new List<Achievement> (Achievements.All);
    // Unfinished achievements come first, claimable ones ahead of the rest, and ties are ordered
    // by Id.
    showingAchs.Sort ((a1, a2) => {
      if(a1.IsFinished != a2.IsFinished) {
        return a1.IsFinished.CompareTo (a2.IsFinished);
      }
      if (a1.IsCanReceived != a2.IsCanReceived) {
        return a2.IsCanReceived.CompareTo (a1.IsCanReceived);
      }
      return a1.Id.CompareTo (a2.Id);
    });
    tableView.ReloadData (showingAchs.Count);
  }

  public void OnCellChanged (TableViewCell cell, int idx) {
    if (cell is AchieveCell) {
      (cell as AchieveCell).UpdateUI (showingAchs [idx]);
    }
  }
}
