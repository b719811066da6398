using System.Collections.Generic;

using UnityEngine;
using TabTale;

/// <summary>
/// IAP struct.
/// </summary>
public struct IAPItem
{
    public string id;
    public string name;
    public string type;
    public int amount;
    public float price;

    public IAPItem(string id, string name, string type, int amount, float price)
    {
        this.id = id;
        this.name = name;
        this.type = type;
        this.amount = amount;
        this.price = price;
    }
}

/// <summary>
/// Purchaser.
/// </summary>
public class Purchaser : MonoBehaviour
{
    /// <summary>
    /// The product identifier remove ads.
    /// </summary>
    public const string productIDRemoveAds = "com.norsano.hex.nine.noads";

    /// <summary>
    /// The product identifier starter pack.
    /// </summary>
    public const string productIDStarterPack = "com.norsano.hex.nine.starter";

    /// <summary>
    /// The product identifier coin pack 1.
    /// </summary>
    public const string productIDCoinPack1 = "com.norsano.hex.nine.100coins";

    /// <summary>
    /// The product identifier coin pack 2.
    /// </summary>
    public const string productIDCoinPack2 = "com.norsano.hex.nine.300coins";

    /// <summary>
    /// The product identifier coin pack 3.
    /// </summary>
    public const string productIDCoinPack3 = "com.norsano.hex.nine.1000coins";

    /// <summary>
    /// The product identifier coin pack 4.
    /// </summary>
    public const string productIDCoinPack4 = "com.norsano.hex.nine.3000coins";

    /// <summary>
    /// The IAPItem items.
    /// </summary>
    public static Dictionary<string, IAPItem> Items = new Dictionary<string, IAPItem>()
    {
        {productIDRemoveAds, new IAPItem(productIDRemoveAds, "NoAds", "NoAds", 1, 0.99f)},
        {productIDStarterPack, new IAPItem(productIDStarterPack, "StarterPack", "StarterPack", 1, 4.99f)},
        {productIDCoinPack1, new IAPItem(productIDCoinPack1, "CoinPack1", "Coin", 100, 0.99f)},
        {productIDCoinPack2, new IAPItem(productIDCoinPack2, "CoinPack2", "Coin", 300, 1.99f)},
        {productIDCoinPack3, new IAPItem(productIDCoinPack3, "CoinPack3", "Coin", 1000, 4.99f)},
        {productIDCoinPack4, new IAPItem(productIDCoinPack4, "CoinPack4", "Coin", 3000, 9.99f)}
    };

    /// <summary>
    /// The remove ads buttons.
    /// </summary>
    public GameObject[] removeAdsButtons;

    /// <summary>
    /// The loading panel.
    /// </summary>
    public GameObject loadingPanel;

    /// <summary>
    /// The coin manager.
    /// </summary>
    public CoinManager coinManager;

    /// <summary>
    /// The home manager.
    /// </summary>
    public HomeManager homeManager;

    /// <summary>
    /// The shop source.
    /// </summary>
    private string shopSource;

    /// <summary>
    /// The type of the shop source.
    /// </summary>
    private string shopSourceType;

    /// <summary>
    /// Determines whether this instance is ads removed.
    /// </summary>
    /// <returns><c>true</c> if this instance is ads removed; otherwise, <c>false</c>.</returns>
    public bool IsAdsRemoved()
    {
        return !PublishingService.Instance.AreAdsEnabled();
    }

    /// <summary>
    /// Checks the remove ads.
    /// </summary>
    private void CheckRemoveAds()
    {
        bool isRemoved = IsAdsRemoved();

        foreach (GameObject item in removeAdsButtons)
        {
            item.SetActive(!isRemoved);
        }
    }
  
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        PublishingService.Instance.OnPurchaseOrRestoreSucceeded += OnPurchaseOrRestoreSucceeded;
        homeManager = homeManager.GetComponent<HomeManager>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        CheckRemoveAds();
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        PublishingService.Instance.OnPurchaseOrRestoreSucceeded -= OnPurchaseOrRestoreSucceeded;
    }

    /// <summary>
    /// Raises the purchase or restore succeeded event.
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="isRestore">If set to <c>true</c> is restore.</param>
    void OnPurchaseOrRestoreSucceeded(InAppPurchasableItem item, bool isRestore)
    {

        CheckRemoveAds();

        if (isRestore)
        {
            GameManager.Instance.Restart();
        }
        else
        {
            if (item.id == productIDCoinPack1 || item.id == productIDCoinPack2 || item.id == productIDCoinPack3 || item.id == productIDCoinPack4)
            {
                coinManager.Coin += Items[item.id].amount;
                GameManager.Instance.PanelMngr.CloseShopPanel();
            }
            else if (item.id == productIDStarterPack)
            {
                coinManager.Coin += 1000;

                var undoCount = PlayerPrefs.GetInt("undo") + 20;
                PlayerPrefs.SetInt("undo", undoCount);

                PlayerPrefs.SetInt("purchasedStarterPack", 1);

                homeManager.CheckStarterPackButton();
                GameManager.Instance.PanelMngr.CloseStarterPackPanel();
            }
            
            var dicEvent = new Dictionary<string, object>()
            {
                {"isInitiator", true},
                {"missionID", DontDestroyOnloadObject.GameCount.ToString()},
                {"missionName", DontDestroyOnloadObject.GameCount.ToString()},
                {"platform", "ANDROID"},
                {"productID", item.id},
                {"productsReceived", new Dictionary<string, object>()
                        {
                            { "items", new Dictionary<string, object>[] {
                                    new Dictionary<string, object>()
                                    {
                                        { "item", new Dictionary<string, object>
                                                {
                                                    { "itemAmount", 1 },
                                                    { "itemName", item.id },
                                                    { "itemType", Items[item.id].type }
                                                }
                                        }
                                    }
                                }
                            }
                        }
                },
                {"productsSpent", new Dictionary<string, object>()
                        { 
                            { "realCurrency", new Dictionary<string, object>()
                                        {
                                            {"realCurrencyAmount", Mathf.RoundToInt(Items[item.id].price) },
                                            {"realCurrencyType", item.currency }
                                        }
                                }
                        }
                },
                {"transactionID", item.transactionId},
                {"transactionReceipt", item.receipt},
                {"transactionServer", "GOOGLE"},
                {"transactionName", "Purchasing " + item.id},
                {"transactionType", "PURCHASE"},
                {"shopSource", this.shopSource},
                {"shopSourceType", this.shopSourceType},
                { "skinName", SkinManager.Instance.SelectedSkinData.skinName },
                { "userLevel", GameManager.Instance.ScoreMngr.GetBestScore() },
                { "userScore", GameManager.Instance.ScoreMngr.LastScore },
                { "userXP", DontDestroyOnloadObject.GameCount}
            };
            
            PublishingService.Instance.LogEvent("transaction", dicEvent);

            if (item.id == productIDStarterPack || item.id == productIDRemoveAds)
            {
                GameManager.Instance.Restart();
            }
        }
    }

    /// <summary>
    /// Buys the starter pack.
    /// </summary>
    /// <param name="shopSource">Shop source.</param>
    /// <param name="shopSourceType">Shop source type.</param>
    public void BuyStarterPack(string shopSource, string shopSourceType)
    {
        if (InternetChecker.Status())
        {
            this.shopSource = shopSource;
            this.shopSourceType = shopSourceType;
            PublishingService.Instance.PurchaseItem(productIDStarterPack);
        }
        else
        {
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
        }
    }

    /// <summary>
    /// Buys the remove ads.
    /// </summary>
    /// <param name="shopSource">Shop source.</param>
    /// <param name="shopSourceType">Shop source type.</param>
    public void BuyRemoveAds(string shopSource, string shopSourceType)
    {
        if (InternetChecker.Status())
        {
            this.shopSource = shopSource;
            this.shopSourceType = shopSourceType;
            PublishingService.Instance.PurchaseItem(productIDRemoveAds);
        }
        else
        {
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
        }
    }

    /// <summary>
    /// Buys the coin pack.
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    /// <param name="shopSource">Shop source.</param>
    /// <param name="shopSourceType">Shop source type.</param>
    public void BuyCoinPack(string productId, string shopSource, string shopSourceType)
    {
        if (InternetChecker.Status())
        {
            this.shopSource = shopSource;
            this.shopSourceType = shopSourceType;
            PublishingService.Instance.PurchaseItem(productId);
        }
        else
        {
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
        }
    }

    /// <summary>
    /// Restores the purchases.
    /// </summary>
    public void RestorePurchases()
    {
        if (InternetChecker.Status())
        {
            PublishingService.Instance.RestorePurchases(productIDRemoveAds);
        }
        else
        {
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
        }
    }
}
