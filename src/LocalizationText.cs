/*
 * A Text component whose content comes from a translation key. The key is translated on Awake,
 * again when the text is read while empty, and whenever text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Text_Local", 10)]
public class LocalizationText : Text
{
    public string KeyString;

    protected override void Awake()
    {
        base.Awake();
        m_Text = Localization.Get(KeyString);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The component subscribes only while enabled, so disabled texts get no relocalize events.
        LocalizationManager.OnLocalize += OnLocalize;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (null != LocalizationManager.OnLocalize)
        {
            LocalizationManager.OnLocalize -= OnLocalize;
        }
    }

    public void OnLocalize()
    {
        base.text = Localization.Get(KeyString);
    }


    public override string text
    {
        get
        {
            if (string.IsNullOrEmpty(m_Text) && !string.IsNullOrEmpty(KeyString))
            {
                m_Text = Localization.Get(KeyString);
            }
            return m_Text;
        }
        set
        {
            // Assigned strings are taken as keys. Assigning the current key changes nothing, and
            // null becomes an empty key.
            if (KeyString != value)
            {
                KeyString = value ?? "";
                base.text = Localization.Get(KeyString);
            }
        }
    }
};
