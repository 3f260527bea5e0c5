/*
 * Lists paid levels not yet bought, one per group, with themes that need payment first. It
 * remembers the level a cell readied for purchase. After any purchase, if that level is unlocked,
 * the panel closes and opens the handbook at it.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class PayLevelPanel : PanelBase<PayLevelPanel>
{

    public TableView tableView;
    public Text title;

    List<Level> payLevels = new List<Level>();

    Level lastPayLevel;

    // Start is called before the first frame update
    void Start()
    {
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased += OnIapPurchased;
    }

    void OnDestroy()
    {
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void OnIapPurchased(IapId id)
    {
        OnLevelPayed();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    protected override void OnShow()
    {
        base.OnShow();

        payLevels.Clear();
        for (int i = 0; i < Themes.Count; i++)
        {
            List<Level> levels = Themes.GetThemeByIdx(i).Levels;
            // E.g. [A pay g1, B g1, C free g2, D pay g3]: A is added if unbought, B is skipped
            // with A's group, C is not paid, and D is checked next.
            int j = 0;
            while (j < levels.Count)
            {
                Level level = levels[j++];
                if (!level.IsPay)
                    continue;

                // 跳过已经解锁的（永久解锁、已购买过）
                if (!Caches.info.IApPurchases.Contains(level.PayIapId))
                    payLevels.Add(level);

                // 跳过同组的其余关卡
                while (j < levels.Count && levels[j].Group == level.Group)
                {
                    j++;
                }
            }
        }

        // 盲盒放前面
        // 皮肤按顺序排
        payLevels.Sort((Level a, Level b) =>
        {
            Theme theThemeA = Themes.GetTheme(a.ThemeId);
            Theme theThemeB = Themes.GetTheme(b.ThemeId);

            // true sorts before false because the arguments are swapped; within equal flags themes
            // keep their Index order.
            if (theThemeA.IsNeedPay != theThemeB.IsNeedPay)
                return theThemeB.IsNeedPay.CompareTo(theThemeA.IsNeedPay);
            return theThemeA.Index.CompareTo(theThemeB.Index);
        });

        tableView.ReloadData(payLevels.Count);
    }

    public void OnCellChanged(TableViewCell cell, int idx)
    {
        if (cell is HandBookCell handbookCell)
        {
            handbookCell.UpdateUI(payLevels[idx], OnReadyLevelPay);
        }
    }

    void OnReadyLevelPay(Level level)
    {
        lastPayLevel = level;
    }

    void OnLevelPayed()
    {
        // Any purchase reaches here, so the check on lastPayLevel.IsUnlocked decides whether the
        // readied level was actually bought.
        if (lastPayLevel != null && lastPayLevel.IsUnlocked)
        {
            Hide();
            PanelBase<HandBookPanel>.Instance.Show(lastPayLevel.ThemeId, lastPayLevel.Id, false);
        }
    }

}
