/*
 * Keeps panels as children of a shared RootCanvas, ordered by zOrder, and tracks which ones are
 * running. PushPanel inserts a panel after the visible panels of equal or lower zOrder. It then
 * starts the panel and pauses the non-dialog panel beneath, unless a higher non-dialog panel is
 * visible. PopPanel reverses this. Dialogs start and stop without touching other panels.
 */
using UnityEngine;

/// <summary>
/// 基础窗口
/// </summary>
public class PanelBase : MonoBehaviour
{
    /// <summary>
    /// Must be set before any push, pop or lookup, since every index here is a sibling index among
    /// its children.
    /// </summary>
    public static Transform RootCanvas;

    [SerializeField]
    protected bool isDialog;

    [SerializeField]
    protected bool isRunning;

    [SerializeField]
    protected int zOrder;

    [SerializeField]
    protected bool isAutoDestroy = true;

    /// <summary>
    /// 插入窗口
    /// </summary>
    protected static void PushPanel(PanelBase panel)
    {
        SearchPanel(panel, out var last, out var next, out var zIndex);
        panel.transform.SetSiblingIndex(zIndex);

        if (panel.isDialog)
        {
            // A dialog starts without pausing the panel beneath it.
            panel.Enter();
        }
        else
        {
            // When a visible non-dialog panel with a higher zOrder exists, the new panel stays
            // stopped and nothing beneath is paused.
            if (next == -1)
            {
                if (last >= 0)
                {
                    GetPanel(last).Exit();
                }

                if (next == -1)
                {
                    panel.Enter();
                }
            }
        }
    }

    /// <summary>
    /// 弹出窗口
    /// </summary>
    protected static void PopPanel(PanelBase panel)
    {
        panel.transform.SetAsLastSibling();

        if (panel.isDialog)
        {
            panel.Exit();
        }
        else
        {
            SearchPanel(panel, out var last, out var next, out var zIndex);

            // Only a non-dialog panel with nothing higher and visible above it is stopped here,
            // and the panel below it is resumed.
            if (next == -1)
            {
                panel.Exit();
                if (last >= 0)
                {
                    GetPanel(last).Enter();
                }
            }
        }
    }

    /// <summary> 
    /// 获取窗口
    /// </summary>  
    protected static PanelBase GetPanel(int index)
    {
        // Negative indexes, such as the -1 from SearchPanel, give null.
        if (index >= 0)
        {
            return RootCanvas.GetChild(index).GetComponent<PanelBase>();
        }

        return null;
    }

    /// <summary>
    /// 搜索已经打开的前端和后端窗口
    /// </summary>  
    protected static void SearchPanel(PanelBase panel, out int last, out int next, out int zIndex)
    {
        last = -1;
        next = -1;
        zIndex = 0;

        // 搜索后往前搜索ZOrder较小的窗口，再往后搜索ZOrder较大的窗口
        // 对于已经打开的窗口，前窗口结束了再打开ZOrder较大的后窗口，后窗口结束了就回到打开了ZOrder较小的前窗口
        for (int i = 0; i < RootCanvas.childCount; i++)
        {
            PanelBase curPanel = GetPanel(i);

            if (curPanel.IsVisible && curPanel != panel)
            {
                if (curPanel.zOrder <= panel.zOrder)
                {
                    zIndex = i + 1;
                }
                else if (curPanel.zOrder > panel.zOrder)
                {
                    break;
                }
            }
        }

        for (int i = 0; i < RootCanvas.childCount; i++)
        {
            PanelBase curPanel = GetPanel(i);

            if (curPanel.IsVisible && curPanel != panel && !curPanel.isDialog)//Dialog上层不会启动
            {
                if (curPanel.zOrder <= panel.zOrder)
                {
                    last = i;
                }
                else if (curPanel.zOrder > panel.zOrder)
                {
                    next = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 是否显示
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// 是否生效（底层窗口在顶层窗口弹出时失效）
    /// </summary>
    public bool IsRunning
    {
        get
        {
            return isRunning;
        }
        set
        {
            isRunning = value;
        }
    }

    protected void Enter()
    {
        // Repeat calls are ignored, so OnEnter and OnExit each run once per change of state.
        if (isRunning)
        {
            return;
        }

        IsRunning = true;
        OnEnter();
    }

    protected void Exit()
    {
        if (!isRunning)
        {
            return;
        }

        IsRunning = false;
        OnExit();
    }

    protected virtual void OnEnter()
    {
    }

    protected virtual void OnExit()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual void OnClose()
    {
    }
}
