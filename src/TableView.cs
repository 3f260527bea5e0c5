using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TableViewCell : MonoBehaviour
{
}

/// <summary>
/// 竖直列表：每个序号一个单元格，由预制体中的模板单元格复制
/// </summary>
public class TableView : MonoBehaviour
{
    [Serializable]
    public class CellEvent : UnityEvent<TableViewCell, int>
    {
    }

    public TableViewCell cellTemplate;
    public RectTransform content;
    public CellEvent OnCellChanged = new CellEvent();

    readonly List<TableViewCell> cells = new List<TableViewCell>();

    float CellHeight
    {
        get { return ((RectTransform)cellTemplate.transform).rect.height; }
    }

    public void ReloadData(int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (i == cells.Count)
                cells.Add(Instantiate(cellTemplate, content, false));
            cells[i].gameObject.SetActive(true);
            cells[i].transform.localPosition = new Vector3(0, -i * CellHeight, 0);
            OnCellChanged.Invoke(cells[i], i);
        }
        for (int i = count; i < cells.Count; i++)
            cells[i].gameObject.SetActive(false);
    }

    public void Jump(int index)
    {
        content.anchoredPosition = new Vector2(0, index * CellHeight);
    }
}
