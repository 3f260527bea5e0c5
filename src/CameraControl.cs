/*
 * Adjusts the orthographic camera once at start so that the 1080x1920 design width fills the
 * screen width on any aspect ratio.
 */
using System;
using UnityEngine;

public class CameraControl : MonoBehaviour
{

    /// <summary>
    /// 设计的高度
    /// </summary>
    private const int devHeight = 1920;

    /// <summary>
    /// 设计的宽度
    /// </summary>
    private const int devWidth = 1080;

    // Use this for initialization
    void Start () {
        var height = GetComponent<Camera>().orthographicSize;
        var devRatio = 1f * devHeight / devWidth;//设计分辨率的比例
        var aspectRatio = 1f * Screen.height / Screen.width;//当前分辨率的比例
        Debug.Log(string.Format("CameraControl: devRatio {0} -> aspectRatio {1}", devRatio, aspectRatio)); 
        if (Math.Abs(devRatio - aspectRatio) > 0.000001)
        {
            // Example: on a 1080x2400 screen limitHeight is 1920, so an orthographic size of 5
            // becomes 5*2400/1920 = 6.25. On 1536x2048 it becomes about 3.75. In both cases the
            // visible width stays what it was on the design screen.
            int limitHeight = (int)(((1f * Screen.width / devWidth) * devHeight));//限制的高度 即保证宽度撑到最大 高度压缩到剩多少
            //现在的orthopgraghicSize等于高度的1/2,等比缩小高度的1/2得到修正值
            var fixOrthopgraghicSize = height * Screen.height / limitHeight;
            GetComponent<Camera>().orthographicSize = fixOrthopgraghicSize;
            Debug.Log(string.Format("CameraControl: orthographicSize {0} -> {1}", height, fixOrthopgraghicSize));
        }
        Debug.Log("CameraControl: screen " + Screen.width + "x" + Screen.height + " safeArea" + Screen.safeArea);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
