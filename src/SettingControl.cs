/*
 * Creates a SettingPanel from its prefab under this object on Start and toggles it on click with a
 * sound effect.
 */
using UnityEngine;

public class SettingControl : MonoBehaviour {
    private SettingPanel settingPanel;

    private void Start()
    {
        // Passing false positions the panel by its local transform relative to this parent.
        settingPanel = Instantiate(Reses.Load<SettingPanel>("UI/Prefabs/SettingPanel"), this.transform, false);
    }

    public void OnSettingClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");

        if (settingPanel.gameObject.activeSelf) settingPanel.Hide();
        else settingPanel.Show();
    }
}
