/*
 * Shows a spinner that turns 500 degrees a second and reveals a close button after 5 seconds. Show
 * resets the angle, timer and button. Closing runs the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : PanelBase<LoadingPanel>
{
    public Image image;
    public Button closeBtn;

    const float speed = 500f; // 每秒转动角度

    Action forceClosed;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    float currTick = 0;

    public void Show(Action onForceClosed = null)
    {
        base.Show();

        forceClosed = onForceClosed;
        gameObject.SetActive(true);
        closeBtn.gameObject.SetActive(false);
        image.transform.localEulerAngles = Vector3.zero;

        currTick = 0;
    }

    protected override void OnHide()
    {
        // Cleared on hide. OnCloseClicked runs OnClose before Hide, so the callback fires once,
        // and a later show without one cannot fire a stale callback.
        forceClosed = null;
    }

    protected override void OnClose()
    {
        AudioManager.PlayEffect("Sound/sound001");
        forceClosed?.Invoke();
    }

    // Update is called once per frame
    void Update()
    {
        image.transform.localEulerAngles += new Vector3(0, 0, -Time.deltaTime * speed);

        currTick += Time.deltaTime;

        if (currTick > 5 && !closeBtn.gameObject.activeSelf)
        {
            closeBtn.gameObject.SetActive(true);
        }
    }


}
