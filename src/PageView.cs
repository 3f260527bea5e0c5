using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PageViewCell : MonoBehaviour
{
}

/// <summary>
/// 横向翻页：每页一个单元格，手指横向拖动超过十分之一屏宽时翻到下一页或上一页
/// </summary>
public class PageView : MonoBehaviour
{
    [Serializable]
    public class CellEvent : UnityEvent<PageViewCell, int>
    {
    }

    public PageViewCell cellTemplate;
    public RectTransform content;
    public CellEvent OnCellChanged = new CellEvent();

    readonly List<PageViewCell> cells = new List<PageViewCell>();
    int count;
    int page;
    Vector3 touchStart;

    public void ReloadData(int count)
    {
        this.count = count;
        for (int i = 0; i < count; i++)
        {
            if (i == cells.Count)
                cells.Add(Instantiate(cellTemplate, content, false));
            cells[i].gameObject.SetActive(true);
            cells[i].transform.localPosition = new Vector3(i * Screen.width, 0, 0);
            OnCellChanged.Invoke(cells[i], i);
        }
        for (int i = count; i < cells.Count; i++)
            cells[i].gameObject.SetActive(false);
    }

    public void Jump(int index)
    {
        if (count == 0)
            return;
        page = Mathf.Max(0, Mathf.Min(index, count - 1));
        content.anchoredPosition = new Vector2(-page * Screen.width, 0);
        OnCellChanged.Invoke(cells[page], page);
    }

    void Update()
    {
        if (!GetComponentInParent<PanelBase>().IsRunning)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            content.anchoredPosition = new Vector2(-page * Screen.width + Input.mousePosition.x - touchStart.x, 0);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            var dx = Input.mousePosition.x - touchStart.x;
            Jump(Mathf.Abs(dx) > Screen.width / 10f ? page + (dx < 0 ? 1 : -1) : page);
        }
    }
}
