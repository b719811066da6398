/// <summary>
/// Holds the fixed strings sent as analytics parameter values, grouped by prefix: screens, popups,
/// buttons, daily bonus kinds, power-ups, shop source and name, rewarded-video types, UI actions
/// and types, and transaction types. Callers such as DailyBonusManager pass them as UILocation,
/// UIName, UIType, rvOrigin and rvType, and the daily bonus names double as rvType values. Because
/// each value is const, it is copied into the calling code at compile time, so changing one needs
/// every user rebuilt, and any rename changes what reporting receives.
/// </summary>
public class DDNAConstants
{
    public const string ScreenHome = "HomeScreen";
    public const string ScreenMainScreen = "MainScreen";
    public const string ScreenGameOver = "GameOverScreen";

    public const string PopupCoinShop = "CoinShopPopup";
    public const string PopupPause = "PausePopup";
    public const string PopupStarterPack = "StarterPackPopup";
    public const string PopupDailyBonus = "DailyBonusPopup";


    public const string ButtonAddCoin = "AddCoinButton";
    public const string ButtonNoAds = "NoAdsButton";
    public const string ButtonReplace = "ReplaceButton";
    public const string ButtonHammer = "HammerButton";
    public const string ButtonUndo = "UndoButton";
    public const string ButtonSurpriseBox = "SurpriseBoxButton";
    public const string ButtonPause = "PauseButton";
    public const string ButtonResume = "ResumeButton";
    public const string ButtonClose = "CloseButton";
    public const string ButtonSettings = "SettingsButton";
    public const string ButtonReplay = "ReplayButton";
    public const string ButtonHome = "HomeButton";
    public const string ButtonTapToContinue = "TapToContinueButton";
    public const string ButtonRetry = "RetryButton";
    public const string ButtonRevive = "ReviveButton";
    public const string ButtonLeaderboard = "LeaderboardButton";
    public const string ButtonShare = "ShareButton";
    public const string ButtonRate = "RateButton";
    public const string ButtonStarterPack = "StarterPackButton";
    public const string ButtonPurchase = "PurchaseButton";
    public const string ButtonCollect = "CollectButton";
    public const string ButtonDouble = "DoubleButton";
    public const string ButtonPurchaseStarterPack = "PurchaseStarterPackButton";

    public const string DailyBonus50Coins = "50CoinsDailyBonus";
    public const string DailyBonus2Undo = "2UndoDailyBonus";

    public const string PowerUpHammer = "HammerPowerUp";
    public const string PowerUpReplace = "ReplacePowerUp";
    public const string PowerUpUndo = "UndoPowerUp";

    public const string ShopSourceTypeNotEnoughCoins = "NotEnoughCoins";
    public const string ShopNameCoinShop = "CoinShop";

    public const string RvTypeRevive = "Revive";
    public const string RvType25Coins = "25Coins";
    public const string RvTypeShopCoins = "ShopCoins";
    public const string RvTypeSurpriseBox = "SurpriseBox";
    public const string RvTypeUndo = "Undo";
    public const string RvTypeDouble50CoinsDialyBonus = "Double50CoinsDialyBonus";
    public const string RvTypeDouble2UndoDialyBonus = "Double2UndoDialyBonus";

    public const string UIActionClick = "Click";
    public const string UIActionPopupImpression = "PopupImpression";

    public const string UITypeButton = "Button";
    public const string UITypePopup = "Popup";

    public const string TransactionTypePurchase = "PURCHASE";
    public const string TransactionTypeTrade = "TRADE";
}
