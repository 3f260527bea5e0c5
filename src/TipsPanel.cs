/*
 * Shows a tooltip above a UI object. The pivot is chosen by which third of the screen the object
 * sits in, so the bubble extends away from the nearest edge. A pop-in tween runs, then a 2-second
 * hold ends in Hide. A new Show or a click kills any running tween first, so an old tween cannot
 * hide a newer tip.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipsPanel : PanelBase<TipsPanel> {
    public RectTransform root;
    public Text content;

    private Tween tween;

    void Start () {
		
	}
	
	void Update () {
		
	}

    public void Show(string msg, GameObject go)
    {
        Show();

        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }

        RectTransform rt = go.GetComponent<RectTransform>();
        Vector3 v3 = Camera.main.WorldToScreenPoint(go.transform.position);
        // Moves the point from the object's pivot up to its top edge, taking its scale into
        // account.
        v3.y += (1 - rt.pivot.y) * rt.rect.height * rt.localScale.y;

        content.text = msg;
        root.localScale = Vector3.zero;
        // Example: an object at 20% of the screen width gets a left pivot and is shifted left by
        // half the bubble width. At 50% it is centred, and at 80% it gets a right pivot.
        float width = v3.x / Screen.width;
        float textWidth = root.rect.width;
        if(width < 0.33)
        {
            root.pivot = new Vector2(0f, 0f);
            // The y position is measured from the screen centre by subtracting half the screen
            // height.
            root.anchoredPosition = new Vector2(-textWidth / 2, v3.y - Screen.height / 2);
        }
        else if(width < 0.66)
        {
            root.pivot = new Vector2(0.5f, 0f);
            root.anchoredPosition = new Vector2(0, v3.y - Screen.height / 2);
        }
        else
        {
            root.pivot = new Vector2(1f, 0f);
            root.anchoredPosition = new Vector2(textWidth / 2, v3.y - Screen.height / 2);
        }

        tween = DOTween.Sequence().Append(root.DOScale(1, 0.15f).SetEase(Ease.OutBack))
            .Append(root.DOScale(1, 2f).OnComplete(Hide));
    }

    public void OnClicked()
    {
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }

        this.Hide();
    }
}
