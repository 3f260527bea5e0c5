using System.Collections.Generic;
using UnityEngine;

public class SphereControl : MonoBehaviour
{
    public GameObject Cube;
    public float brushScale = 1;
    public Rigidbody Rigid;
    public Transform DrawLine;
    public List<Transform> Lines = new List<Transform>();

    const float lineSpacing = 0.2f;
    Vector3 lastLinePos;
    bool hasLine;

    /// <summary>
    /// 剩余的方块数
    /// </summary>
    public int CubeRemains
    {
        get { return Cube.transform.childCount; }
    }

    void Update()
    {
        var pos = transform.position;
        if (hasLine && Vector3.Distance(pos, lastLinePos) < lineSpacing)
            return;
        hasLine = true;
        lastLinePos = pos;
        var line = Instantiate(DrawLine, DrawLine.parent, false);
        line.position = pos;
        line.localScale = DrawLine.localScale * brushScale;
        line.gameObject.SetActive(true);
        Lines.Add(line);
    }

    void OnTriggerEnter(Collider other)
    {
        var box = other.transform;
        if (box.parent != Cube.transform)
            return;
        GamePanel.Instance.OnBoxTriggered(box);
        Destroy(box.gameObject);
    }
}
