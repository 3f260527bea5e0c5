/*
 * A table cell showing one achievement: its name, an icon for each required level, and one of
 * three reward states. UpdateUI stores the achievement and redraws the cell. The level buttons
 * wired in Start and the reward button both read that stored achievement, so UpdateUI must run
 * before any click. Claiming records the id in the saved cache, saves, and asks the achievement
 * panel to rebuild every cell.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchieveCell : TableViewCell {
  public Text info;
  public GameObject itemInfo;
  public Image stateBg;
  public Image checkImg;
  public Text ptsTxt;

  Achievement theAch;

  // Start is called before the first frame update
  void Start () {
    for (int i = 0; i < itemInfo.transform.childCount; ++i) {
      var e = itemInfo.transform.GetChild (i).GetChild (0).GetComponent<Button> ();
      // Copied on each pass so that every listener reports its own slot rather than the final loop
      // value.
      var idx = i;
      e.onClick.AddListener (() => {
        OnLevelClicked (idx);
      });
    }
  }

  // Update is called once per frame
  void Update () {

  }

  public void UpdateUI (Achievement ach) {
    theAch = ach;

    info.text = ach.Name;
    for (int i = 0; i < itemInfo.transform.childCount; ++i) {
      var transform = itemInfo.transform.GetChild (i);
      // Slots beyond the part count are hidden, and parts beyond the slot count are not shown.
      transform.gameObject.SetActive(i < ach.parts.Count);
      if (i < ach.parts.Count) {
        var level = Levels.GetLevel (ach.parts [i]);
        if (level != null) {
          var icon = transform.GetChild (0).GetComponent<Image> ();
          icon.overrideSprite = level.Icon;
          // Finished levels keep the image's default material, and all other levels get
          // R.MAT_COLORED.
          icon.material = level.IsFinished ? icon.defaultMaterial : R.MAT_COLORED;
        }
      }
    }

    if (ach.IsFinished) {
      checkImg.gameObject.SetActive (true);
      stateBg.overrideSprite = Reses.Load ("UI/di2_chengjiu1");
      checkImg.gameObject.SetActive (true);
      ptsTxt.gameObject.SetActive (false);
    } 
    else if (ach.IsCanReceived) {
      ptsTxt.gameObject.SetActive (true);
      ptsTxt.text = Localization.Get ("IDS_Get");
      ptsTxt.fontSize = 40;
      ptsTxt.color = new Color(149/255.0f, 110/255.0f, 44/255.0f);
      checkImg.gameObject.SetActive (false);
      stateBg.overrideSprite = Reses.Load ("UI/di2_chengjiu2");
    } else {
      ptsTxt.gameObject.SetActive (true);
      ptsTxt.text = "+" + ach.Score;
      ptsTxt.color = new Color (85 / 255.0f, 74 / 255.0f, 123 / 255.0f);
      ptsTxt.fontSize = 66;
      checkImg.gameObject.SetActive (false);
      stateBg.overrideSprite = Reses.Load ("UI/di2_chengjiu3");
    }
  }

  public void OnRewardClicked () {
    AudioManager.PlayEffect ("Sound/sound001");

    if (theAch.IsCanReceived) {
      // The refresh re-sorts the list, so this cell may afterwards show a different achievement.
      ListHelper.AddOnly (Caches.info.Achievements, theAch.Id);
      Caches.Save ();

      PanelBase<AchievePanel>.Instance.UpdateUI ();
    }
  }

  public void OnLevelClicked (int idx) {
    AudioManager.PlayEffect ("Sound/sound001");
    var level = Levels.GetLevel (theAch.parts [idx]);
    if (level != null) {
      PanelBase<TipsPanel>.Instance.Show (level.TipString, itemInfo.transform.GetChild (idx).gameObject);
    }
  }
}
