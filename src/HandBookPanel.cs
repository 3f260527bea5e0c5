/*
 * Shows one theme's levels in a table view, with one tab per theme for switching. UpdateUI
 * rebuilds themeLevels, the flat list that OnCellChanged feeds to the cells. A paid level group
 * that has not been bought collapses to its first level and two null placeholders. Show sets the
 * theme, toggles the back and settings buttons, then scrolls to a level if the list holds it. The
 * list is rebuilt on showing, on tab clicks and after in-app purchases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HandBookPanel : PanelBase<HandBookPanel>
{
    public Text title;
    public Text themeNum;
    public Image bg;
    public TableView table;
    public Transform tabContent;
    public Button setBtn;
    public Button backBtn;

    /// <summary>
    /// Holds a theme id, not a tab index; tabs map index to theme through Themes.GetThemeByIdx.
    /// </summary>
    private int currTheme = 1;
    private List<Level> themeLevels;

    void Start()
    {
        for (int i = 0; i < tabContent.childCount; i++)
        {
            var btn = tabContent.GetChild(i).GetComponent<Button>();
            btn.image.overrideSprite = Reses.Load("UI/dbtn_" + Themes.GetThemeByIdx(i).Id);
            // Each closure gets its own copy; capturing i directly would make every tab report the
            // value i has after the loop ends.
            int idx = i;
            btn.onClick.AddListener(() =>
            {
                OnBookTabClicked(idx);
            });
        }

        IAPManager.Instance.OnIapPurchased += OnIapPurchased;
    }

    private void OnDestroy()
    {
        // Removes the handler added in Start, so later purchases do not call UpdateUI on a
        // destroyed panel.
        IAPManager.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void Update()
    {

    }

    private void OnIapPurchased(IapId id)
    {
        UpdateUI();
    }

    protected override void OnShow()
    {
        UpdateUI();
    }

    public void Show(int themeId, int lookAtLevelId, bool backGame = false)
    {
        currTheme = themeId;
        backBtn.gameObject.SetActive(backGame);
        setBtn.gameObject.SetActive(!backGame);
        Show();

        // themeLevels is filled only by UpdateUI; while it is null or empty, the theme is still
        // set but no scroll happens.
        if (themeLevels == null || themeLevels.Count == 0)
        {
            return;
        }

        // An id of 0 means no level was requested, so the level from Levels.NextNormal is used.
        if (lookAtLevelId == 0)
        {
            lookAtLevelId = Levels.NextNormal();
        }

        int index = -1;
        // Null placeholders are skipped, so a level inside a locked group is never found and no
        // jump is made.
        for (int i = 0; i < themeLevels.Count; i++)
        {
            if (themeLevels[i] != null && themeLevels[i].Id == lookAtLevelId)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            table.Jump(index);
        }
    }

    public void UpdateUI()
    {
        var theme = Themes.GetTheme(currTheme);
        if (theme == null)
        {
            return;
        }

        bg.overrideSprite = theme.SceneBg;
        title.text = theme.Name;
        themeNum.text = string.Format("{0}/{1}", theme.Num, theme.Levels.Count);

        // Example: A (paid, group 2), B and C (group 2), then D (free, group 3). If bought, the
        // list is A, B, C, D. If not, it is A, null, null, D, because the inner loop skips B and
        // C. Free levels are added alone.
        themeLevels = new List<Level>();
        var tLevels = Themes.GetTheme(currTheme).Levels;
        for (int i = 0; i < tLevels.Count; )
        {
            var level = tLevels[i++];
            themeLevels.Add(level);
            if (level.IsPay)
            {
                if (Caches.info.IApPurchases.Contains(level.PayIapId))
                {
                    for (; i < tLevels.Count && tLevels[i].Group == level.Group; i++)
                    {
                        themeLevels.Add(tLevels[i]);
                    }
                }
                else
                {
                    themeLevels.Add(null);
                    themeLevels.Add(null);
                    for (; i < tLevels.Count && tLevels[i].Group == level.Group; i++) { }
                }
            }
        }

        // The selected tab sits at y -20 and the others at -50; tabs of locked themes get the gray
        // material.
        for (int i = 0; i < tabContent.childCount; i++)
        {
            var th = Themes.GetThemeByIdx(i);

            if (th.Id == currTheme)
            {
                var pos = tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
                pos.y = -20;
                tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition = pos;
            }
            else
            {
                var pos = tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
                pos.y = -50;
                tabContent.GetChild(i).GetComponent<RectTransform>().anchoredPosition = pos;
            }

            var tabBtn = tabContent.GetChild(i).GetComponent<Image>();
            tabBtn.material = th.IsUnlocked ? tabBtn.defaultMaterial : R.MAT_GRAY;
        }

        // The count includes the placeholders, so null entries take rows and reach
        // HandBookCell.UpdateUI as null.
        table.ReloadData(themeLevels.Count);
    }

    public override void OnCloseClicked()
    {
        base.OnCloseClicked();
    }

    public void OnHomeClicked()
    {
        OnCloseClicked();
        HomePanel.Instance.Show(currTheme);
    }

    public void OnCellChanged(TableViewCell cell, int index)
    {
        if (cell is HandBookCell)
        {
            (cell as HandBookCell).UpdateUI(themeLevels[index]);
        }
    }

    public void OnBookTabClicked(int idx)
    {
        // The sound plays even for a locked tab, which then leaves the current theme unchanged.
        AudioManager.PlayEffect("Sound/sound001");
        var theme = Themes.GetThemeByIdx(idx);
        if(!theme.IsUnlocked)
        {
            return;
        }

        currTheme = theme.Id;
        UpdateUI();
    }
}
