/*
 * Shows the NoAds price in a localized format string and passes the pay tap to IAPManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoAdsPanel : PanelBase<NoAdsPanel>
{

    public Text price;

    // Start is called before the first frame update
    void Start()
    {
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased += OnIapPurchased;
        price.text = string.Format(Reses.LocalString("IDS_NoAdsBuyOnly"), IapIds.NoAds.Price);
    }

    void OnDestroy()
    {
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.OnIapPurchased -= OnIapPurchased;
    }

    private void OnIapPurchased(IapId iapId)
    {
        // Closes only when the NoAds product is reported; other purchases are ignored.
        if (iapId.Equals(IapIds.NoAds))
        {
            Hide();
        }
    }


    // Update is called once per frame
    void Update()
    {
    }

    public void OnPayClicked()
    {
        AudioManager.PlayEffect("Sound/sound001");
        Mono_Singleton_DontDestroyOnLoad<IAPManager>.Instance.BuyProductID(IapIds.NoAds);
    }

}
