/*
 * Each frame, bends a home card by how far it sits from the screen centre. The horizontal offset
 * divided by 900 gives a fraction that lowers, tilts and shrinks the card.
 */
using UnityEngine;

public class HomeCellControl : MonoBehaviour
{
    RectTransform rectTransform;
    Vector2 center;
    float startY;

    float preAngle = 2.5f;
    float preOffsetY = -65f;
    float preWidth = 900;
    float preScale = 0.98f;

    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        center = new Vector2(Screen.width / 2, Screen.height / 2);

        startY = rectTransform.anchoredPosition.y;
    }

    // Update is called once per frame
    void Update()
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, center, Camera.main, out var localPos);

        // E.g. localPos.x 450 gives 0.5: Y drops 32.5, rotation 1.25 degrees, scale 0.98^0.5 ≈
        // 0.99.
        float percent = localPos.x / preWidth;

        rectTransform.anchoredPosition = new Vector2(0, startY + preOffsetY * Mathf.Abs(percent));
        rectTransform.localEulerAngles = new Vector3(0, 0, preAngle * percent);
        rectTransform.localScale = Vector3.one * Mathf.Pow(preScale, Mathf.Abs(percent));
    }
}
