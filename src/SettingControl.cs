using UnityEngine;

public class SettingControl : MonoBehaviour {
    private SettingPanel settlePanel;

    private void Start()
    {
        settlePanel = Instantiate(Reses.Load<SettingPanel>("UI/Prefabs/SettingPanel"), this.transform, false);
    }

    public void OnSettingClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");

        if (settlePanel.gameObject.activeSelf) settlePanel.Hide();
        else settlePanel.Show();
    }
}
