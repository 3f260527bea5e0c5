/*
 * Defines in-app product ids as IapId values, which convert to and from plain strings and compare
 * by their id text. Price prefers the store's localized price and otherwise falls back to a
 * localized text keyed by SubId.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;


public static class IapIds
{
    public static readonly IapId NoAds = "noad";
    public static readonly IapId[] All = new[]
    {
        IapIds.NoAds,
        (IapId)"theme1",
        (IapId)"theme2",
        (IapId)"theme3",
        (IapId)"theme4",
        (IapId)"theme5",
        (IapId)"theme6",
        (IapId)"theme7",
        (IapId)"bigtheme1",		
    };
}

public class IapId
{
    public string Id { get; set; }
    public string SubId { get; set; }
    public string Price
    {
        get
        {
            Product p = IAPManager.Instance.GetProduct(Id);
            // The store value is used only when a product with a non-blank localizedPriceString
            // exists; otherwise the key is "IDS_Price_" plus SubId, e.g. IDS_Price_noad.
            if (p != null && p.metadata != null && !string.IsNullOrWhiteSpace(p.metadata.localizedPriceString))
            {
                Debug.Log(Id + "PriceString: metadata: " + p.metadata.localizedPriceString );
                return p.metadata.localizedPriceString;
            }
            else
            {
                Debug.Log(Id + " PriceString: Localization:" + Localization.Get("IDS_Price_" + SubId) );
                return Localization.Get("IDS_Price_" + SubId);
            }
        }
    }

    public IapId(string s)
    {
        Id = s;
        // Removes the application identifier followed by a dot, so "<identifier>.theme1" gives
        // SubId "theme1" and a bare "theme1" stays unchanged.
        SubId = s.Replace(Application.identifier + ".", "");
    }

    public static implicit operator string(IapId iap)
    {
        return iap.ToString();
    }

    public static implicit operator IapId(string id)
    {
        return new IapId(id);
    }

    public override string ToString()
    {
        return Id;
    }
    public static bool operator ==(IapId p1, IapId p2)
    {
        return p1.ToString() == p2.ToString();
    }
    public static bool operator !=(IapId p1, IapId p2)
    {
        return p1.ToString() != p2.ToString();
    }
    public static bool operator ==(IapId p1, string p2)
    {
        return p1.ToString() == new IapId(p2).ToString();
    }
    public static bool operator !=(IapId p1, string p2)
    {
        return p1.ToString() != new IapId(p2).ToString();
    }
    /// <summary>
    /// Compares the id text with the other object's ToString, so an IapId also equals a plain
    /// string with the same text.
    /// </summary>
    public override bool Equals(object obj)
    {
        return ToString().Equals(obj.ToString());
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }
}

public class IAPManager : Mono_Singleton_DontDestroyOnLoad<IAPManager>, IStoreListener
{
    public event Action<IapId> OnIapPurchased;

    IStoreController storeController;

    public void InitializePurchasing()
    {
        if (storeController != null) return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IapId iapId in IapIds.All)
        {
            builder.AddProduct(iapId, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public Product GetProduct(string id)
    {
        return storeController != null ? storeController.products.WithID(id) : null;
    }

    public bool CheckIsSubscribed(IapId iapId)
    {
        Product p = GetProduct(iapId);
        return p != null && p.hasReceipt;
    }

    public void BuyProductID(IapId iapId)
    {
        Product p = GetProduct(iapId);
        if (p == null)
        {
            Debug.Log("BuyProductID: FAIL. Not initialized or no product: " + iapId);
            return;
        }
        Debug.Log("BuyProductID: " + iapId);
        storeController.InitiatePurchase(p);
    }

    public void RestorePurchases()
    {
        if (storeController == null) return;

        foreach (Product p in storeController.products.all)
        {
            if (p.hasReceipt)
            {
                Caches.info.IApPurchases.AddOnly(p.definition.id);
                OnIapPurchased?.Invoke(p.definition.id);
            }
        }
        Caches.Save();
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP OnInitialized");
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product p = e.purchasedProduct;
        IapId iapId = p.definition.id;
        Debug.Log("IAP ProcessPurchase: " + iapId);
        Caches.info.IApPurchases.AddOnly(iapId);
        Caches.Save();
        AdsManager.LogPurchase(iapId, p.definition.type.ToString(), (float)p.metadata.localizedPrice, p.metadata.isoCurrencyCode);
        OnIapPurchased?.Invoke(iapId);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAP OnPurchaseFailed: " + product.definition.id + " " + reason);
    }
}
