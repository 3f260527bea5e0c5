using UnityEngine;
using UnityEngine.UI;

public class RateusPanel : PanelBase<RateusPanel>
{

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnRateusClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        AdsManager.ShowRateus();
        Hide();
    }

}
