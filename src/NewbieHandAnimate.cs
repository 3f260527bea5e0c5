using UnityEngine;

public class NewbieHandAnimate : MonoBehaviour
{
    public void Show(bool isShow)
    {
        gameObject.SetActive(isShow);
    }

    public void Hide()
    {
        Show(false);
    }
}
