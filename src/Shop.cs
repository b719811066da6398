/*
 * Runs the coin shop popup. Each time it is enabled, it logs a shop-entered event and a
 * rewarded-video impression. Every pack button logs "shopClicked" before acting. Pack 0 grants 25
 * coins through a rewarded video. Packs 1 to 4 pass their product IDs to the Purchaser on the
 * "Canvas" object, which adds the coins once the purchase succeeds. shopSource and shopSourceType
 * must be set before the panel is enabled if they are to appear in the events and purchase logs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Shop : MonoBehaviour {

    public CoinManager coinManager;
    public UnityEngine.UI.Button coinPack0Button;

    [HideInInspector]
    public string shopSource;
    [HideInInspector]
    public string shopSourceType;

    Purchaser purchaser;

    void Awake()
    {
        // Looks up the Purchaser on the scene object named "Canvas". The pack 1 to 4 buttons
        // depend on this lookup.
        purchaser = GameObject.Find("Canvas").GetComponent<Purchaser>();
    }

    // Use this for initialization
    void OnEnable()
    {
        var dicEvent = new Dictionary<string, object>();
        // The hard currency balance is always logged as 0. The soft balance is the current coin
        // count.
        dicEvent.Add("hardCurrencyBalance", 0);
        dicEvent.Add("shopID", "CoinShop");
        dicEvent.Add("shopName", "CoinShop");
        dicEvent.Add("shopSource", shopSource);
        dicEvent.Add("shopSourceType", shopSourceType);
        dicEvent.Add("shopType", "CoinShop");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("softCurrencyBalance", coinManager.Coin);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("shopEntered", dicEvent);

        // The impression is logged on every open, whether or not a rewarded video is actually
        // available.
        var dicRVImpressionEvent = new Dictionary<string, object>();
        dicRVImpressionEvent.Add("rvOrigin", "CoinShopPopup");
        dicRVImpressionEvent.Add("rvType", "ShopCoins");
        dicRVImpressionEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicRVImpressionEvent.Add("softCurrencyBalance", coinManager.Coin);
        dicRVImpressionEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicRVImpressionEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicRVImpressionEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("rvImpression", dicRVImpressionEvent);
    }

    public void OnClickCloseButton()
    {
        GameManager.Instance.PanelMngr.CloseShopPanel();
    }

    void Update()
    {
        // Escape closes the shop only when it is the topmost popup.
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.PanelMngr.IsLastOpenedPopup(this.gameObject))
        {
            GameManager.Instance.PanelMngr.CloseShopPanel();
        }
    }

    public void OnClickCoinPack0()
    {
        // The button is disabled before the video request so repeated taps cannot start a second
        // video. It is re-enabled both in the callback and in the no-video branch.
        coinPack0Button.interactable = false;
        ShopClicked("25coins", 0);    //fake item

        var publishingService = PublishingService.Instance;
        if (publishingService.IsRewardedVideoAvailable())
        {
            var dicRVClickedEvent = new Dictionary<string, object>();
            dicRVClickedEvent.Add("reviveSecondsLeft", 0);
            dicRVClickedEvent.Add("rvOrigin", "CoinShopPopup");
            dicRVClickedEvent.Add("rvType", "ShopCoins");
            dicRVClickedEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            dicRVClickedEvent.Add("softCurrencyBalance", coinManager.Coin);
            dicRVClickedEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            dicRVClickedEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            dicRVClickedEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
            PublishingService.Instance.LogEvent("rvClicked", dicRVClickedEvent);

            // Coins are added only on success. "rvWatched" is logged for both outcomes, with the
            // balance after any reward, and the shop closes either way.
            publishingService.ShowRewardedVideo((isSuccess) =>
            {
                coinPack0Button.interactable = true;

                if (isSuccess == true)
                {
                    coinManager.Coin += 25;
                }
                
                var dicRVWatchedEvent = new Dictionary<string, object>();
                dicRVWatchedEvent.Add("rvOrigin", "CoinShopPopup");
                dicRVWatchedEvent.Add("rvType", "ShopCoins");
                dicRVWatchedEvent.Add("reviveSecondsLeft", 0);
                dicRVWatchedEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                dicRVWatchedEvent.Add("softCurrencyBalance", coinManager.Coin);
                dicRVWatchedEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
                dicRVWatchedEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
                dicRVWatchedEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
                PublishingService.Instance.LogEvent("rvWatched", dicRVWatchedEvent);

                GameManager.Instance.PanelMngr.CloseShopPanel();
            });
        }
        else
        {
            // If no video is available, the button becomes usable again, only "shopClicked" has
            // been logged, and the shop stays open.
            coinPack0Button.interactable = true;
        }
    }

    private void ShopClicked(string itemID, float itemPrice)
    {
        var dicEvent = new Dictionary<string, object>();
        dicEvent.Add("itemID", itemID);
        // Prices are logged as whole numbers: 0.99 becomes 1, 1.99 becomes 2, 4.99 becomes 5 and
        // 9.99 becomes 10. Pack 0's price of 0 stays 0.
        dicEvent.Add("itemPrice", Mathf.RoundToInt(itemPrice));
        dicEvent.Add("shopID", "CoinShop");
        dicEvent.Add("shopName", "CoinShop");
        dicEvent.Add("shopSource", shopSource);
        dicEvent.Add("shopSourceType", shopSourceType);
        dicEvent.Add("shopType", "CoinShop");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("shopClicked", dicEvent);
    }

    public void OnClickCoinPack1()
    {
        // The logged price comes from Purchaser.Items; for pack 1 that is 0.99, logged as 1. Coins
        // are not added here. Purchaser adds the 100 coins from the same table when the purchase
        // succeeds.
        ShopClicked(Purchaser.productIDCoinPack1, Purchaser.Items[Purchaser.productIDCoinPack1].price);

        // If there is no internet connection, Purchaser shows a warning instead, but the
        // "shopClicked" event above has already been logged.
        purchaser.BuyCoinPack(Purchaser.productIDCoinPack1, shopSource, shopSourceType);
    }

    public void OnClickCoinPack2()
    {
        ShopClicked(Purchaser.productIDCoinPack2, Purchaser.Items[Purchaser.productIDCoinPack2].price);

        purchaser.BuyCoinPack(Purchaser.productIDCoinPack2, shopSource, shopSourceType);
    }

    public void OnClickCoinPack3()
    {
        ShopClicked(Purchaser.productIDCoinPack3, Purchaser.Items[Purchaser.productIDCoinPack3].price);

        purchaser.BuyCoinPack(Purchaser.productIDCoinPack3, shopSource, shopSourceType);
    }

    public void OnClickCoinPack4()
    {
        ShopClicked(Purchaser.productIDCoinPack4, Purchaser.Items[Purchaser.productIDCoinPack4].price);

        purchaser.BuyCoinPack(Purchaser.productIDCoinPack4, shopSource, shopSourceType);
    }
}
