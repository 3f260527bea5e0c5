/*
 * Gives each panel type one lazily created instance. The prefab UI/Prefabs/<type name> is loaded
 * under the root Canvas and kept inactive. Show reparents if needed, marks the panel visible, runs
 * OnShow and pushes it on the panel stack. Hide pops it and, for auto-destroy panels, destroys it.
 */
using UnityEngine;

// 不使用 new PanelBase.Show()
// 统一使用 PanelBase.Instance.Show()
// 好处：
// 1、实例化预制体 + 增加到场景
// 2、从预制体设置属性，而非默认构造函数
// 3、只会自动创建一次

// 每个 Panel 必须封装为单例，这样Canvas上就只能看到它们，资源能被管理，和WinRoot一样可配置
public class PanelBase<T> : PanelBase where T : PanelBase<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (PanelBase.RootCanvas == null)
            {
                PanelBase.RootCanvas = GameObject.Find("Canvas").transform;
            }

            // Also recreated when the cached panel has no parent.
            if (instance == null || instance.transform.parent == null)
            {
                GameObject panelGO = Reses.Instantiate<GameObject>("UI/Prefabs/" + typeof(T).Name);
                T panel = panelGO.GetComponent<T>();
                panel.transform.SetParent(PanelBase.RootCanvas, false);
                panelGO.SetActive(false); // 构造后可能赋值后再显示，需要先隐藏
                instance = panel;
            }

            return instance;
        }
    }

    public PanelBase()
    {
        instance = this as T;
    }


    public void Show()
    {
        if (this.transform.parent != RootCanvas)
        {
            transform.SetParent(PanelBase.RootCanvas, false);
        }

        IsVisible = true;
        OnShow();

        // 记录跳转记录，用于返回进栈出栈操作
        PanelBase.PushPanel(this);
    }

    public void Hide()
    {
        // Cleared so the next Instance call builds a fresh panel rather than returning one about
        // to be destroyed.
        if (isAutoDestroy && instance == this)
            instance = null;

        IsVisible = false;
        OnHide();
        PanelBase.PopPanel(this);

        if (isAutoDestroy)
            GameObject.Destroy(this.gameObject);
    }

    public virtual void OnCloseClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        OnClose();
        Hide();
    }

}
