/*
 * Holds the shared relocalize event that enabled LocalizationText components subscribe to. It also
 * gives a new text a grey colour, a 160 by 30 size and the UI layer.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LocalizationManager
{
    public delegate void GameVoidDelegate();
    public static GameVoidDelegate OnLocalize;

    public const string kUILayerName = "UI";

    public static void InitValue(LocalizationText txt)
    {
        txt.color = new Color(50 / 255f, 50 / 255f, 50 / 255f);
        txt.GetComponent<RectTransform>().sizeDelta = new Vector2(160, 30);
        txt.gameObject.layer = LayerMask.NameToLayer(kUILayerName);
    }
};
