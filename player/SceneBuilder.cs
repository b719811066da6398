// The start, part one: builds the game's scene and its prefabs in code, as the engine would load
// them from the project's scene and prefab files, which are not written here. Art is a blank
// placeholder; every inspector field the scripts read is set and every button wired.
using System;
using System.Reflection;
using Functionality.SkinBehaviours;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Build fills every field the scripts read with objects it creates. In places it relies on
/// creation order, as the notes below mark. Panels, prefabs and controllers are cross-linked only
/// after all of them exist.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// This is the name registered with EngineHost and loaded by GamePlayer.Launch.
    /// </summary>
    public const string SceneName = "Game";

    /// <summary>A board column is 0.64173 wide and a row 0.3705 high (HexGridManager).</summary>
    const float ColumnWidth = 0.64173f, RowHeight = 0.3705f;
    /// <summary>
    /// The rotator, every new group and the tutorial arrow sit at this point. It lies under column
    /// 3, 3 × 0.64173 = 1.92519 across, and 1.59 below the board's origin. The camera shares its x.
    /// </summary>
    static readonly Vector3 RotatorSpot = new Vector3(3 * ColumnWidth, -1.59f, 0);
    /// <summary>
    /// This equals the default launch size, so each Panel spans 1080 × 1920 reference units.
    /// </summary>
    static readonly Vector2 ReferenceScreen = new Vector2(1080, 1920);

    /// <summary>
    /// Every helper that sets a sprite or a clip reads these. Build assigns both first, before
    /// NewSkin and the other helpers are called, so no helper may run before Build.
    /// </summary>
    static Sprite blank;
    static AudioClip silence;

    public static void Build()
    {
        // The texture is 1 × 1, so every sprite in the scene is a single pixel.
        blank = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0, 0, 1, 1), Vector2.zero);
        silence = new AudioClip();

        GameObject cameraObject = Node("Main Camera", null);
        cameraObject.tag = "MainCamera";
        // The camera sits at z = -10, centered on the rotator's x, so the board on the z = 0 plane
        // is in front of it.
        cameraObject.transform.position = new Vector3(RotatorSpot.x, 1.5f, -10);
        cameraObject.AddComponent<Camera>();
        SkinManager skinManager = cameraObject.AddComponent<SkinManager>();
        // There are two skins. NewSkin gives each one its base color and one ink color for every
        // other color field.
        skinManager.skinDatas = new[]
        {
            NewSkin("Light", new Color(0.96f, 0.95f, 0.91f), new Color(0.25f, 0.25f, 0.3f)),
            NewSkin("Dark", new Color(0.13f, 0.14f, 0.2f), new Color(0.9f, 0.9f, 0.95f)),
        };
        cameraObject.AddComponent<CameraSizeControl>();

        GameObject gridObject = Node("HexGridManager", null);
        HexGridManager grid = gridObject.AddComponent<HexGridManager>();
        // The background and the rotator are children of the grid object. The rotator is then
        // moved to RotatorSpot in world space.
        SkinnedSprite(Node("Background", gridObject.transform), SkinSprite.SpriteTypes.HexGridBg);
        GameObject rotator = Node("Rotator", gridObject.transform);
        rotator.transform.position = RotatorSpot;
        SkinnedSprite(rotator, SkinSprite.SpriteTypes.RotateControl);
        rotator.AddComponent<RotatorLayout>();

        // ConnectionManager is its own root object and reaches the grid only through this field.
        ConnectionManager connectionManager = Node("ConnectionManager", null).AddComponent<ConnectionManager>();
        connectionManager.hexGridManager = grid;

        // After HexGridManager, whose Start spawns a group before a stored mission replaces it.
        GameManager gameManager = Node("GameManager", null).AddComponent<GameManager>();

        // A silent clip is already playing on this source before the DontDestroyOnloadObject
        // component is added.
        GameObject music = Node("DontDestroyOnloadObject", null, typeof(AudioSource));
        music.GetComponent<AudioSource>().clip = silence;
        music.GetComponent<AudioSource>().Play();
        music.AddComponent<DontDestroyOnloadObject>();

        // ---- Canvas ----
        GameObject canvasObject = Panel("Canvas", null);
        // Screen here is UnityEngine.Screen, read when the scene is built, so the canvas is
        // centered on the size the host started with.
        canvasObject.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        canvasObject.AddComponent<Canvas>();
        // A matchWidthOrHeight of 1 makes the UI scale by screen height alone.
        canvasObject.AddComponent<CanvasScaler>().matchWidthOrHeight = 1;
        canvasObject.AddComponent<CanvasScalerControl>();
        // Managers with no object of their own live on the canvas, so anything that can find
        // "Canvas" can reach them.
        ScoreManager scoreManager = canvasObject.AddComponent<ScoreManager>();
        ComboMananger comboManager = canvasObject.AddComponent<ComboMananger>();
        PanelManager panels = canvasObject.AddComponent<PanelManager>();
        Purchaser purchaser = canvasObject.AddComponent<Purchaser>();
        canvasObject.AddComponent<DailyDate>();
        canvasObject.AddComponent<SessionCalculator>();
        canvasObject.AddComponent<SoundManager>();
        SocialManager social = canvasObject.AddComponent<SocialManager>();
        Transform canvas = canvasObject.transform;

        // ---- home ----
        GameObject home = Panel("HomePanel", canvas);
        SkinnedImage(home, SkinImage.ImageType.HomePanel);
        home.AddComponent<VerticalLayoutGroup>();
        home.AddComponent<HomeLayoutGroup>();
        HomeManager homeManager = home.AddComponent<HomeManager>();
        SkinnedImage(Ui("Logo", home.transform, 0, 600), SkinImage.ImageType.Logo);
        homeManager.bestScoreText = SkinnedText(Label("BestScoreText", home.transform, "", 0, 400), SkinText.TextTypes.BestScoreText);
        // MakeButton wires a method group, so a click calls the home manager's handler directly.
        // The coin label is a child of the button, so its path runs through CoinButton.
        Button homeCoinButton = MakeButton("CoinButton", home.transform, homeManager.OnClickCoinButton, 380, 880);
        homeManager.coin = SkinnedText(Label("CoinText", homeCoinButton.transform, ""), SkinText.TextTypes.CoinText);
        homeManager.coinRVButton = MakeButton("CoinRVButton", home.transform, homeManager.OnClickGetCoinRVButton, -300, -200);
        SkinnedImage(homeManager.coinRVButton.gameObject, SkinImage.ImageType.RV25CoinsButton);
        SkinnedImage(MakeButton("PlayButton", home.transform, gameManager.Play, 0, 0).gameObject, SkinImage.ImageType.PlayButton);
        Button starterPackButton = MakeButton("StarterPackButton", home.transform, homeManager.OnClickStarterPack, 300, -200);
        SkinnedImage(starterPackButton.gameObject, SkinImage.ImageType.StarterPackButton);
        // The starter pack button carries an Animator, its own script, and a Countdown whose timer
        // label sits 80 units below it.
        starterPackButton.gameObject.AddComponent<Animator>();
        starterPackButton.gameObject.AddComponent<StarterPackButton>();
        starterPackButton.gameObject.AddComponent<Countdown>().timer =
            SkinnedText(Label("TimerText", starterPackButton.transform, "", 0, -80), SkinText.TextTypes.StarterPackText);
        homeManager.starterPackButton = starterPackButton.gameObject;
        Button homeNoAds = MakeButton("NoAdsButton", home.transform, homeManager.OnClickRemoveAds, -300, -400);
        SkinnedImage(homeNoAds.gameObject, SkinImage.ImageType.NoAdsButton);
        SkinnedImage(MakeButton("SettingsButton", home.transform, panels.ShowSettingsPanel, -380, -700).gameObject, SkinImage.ImageType.SettingsButton);
        SkinnedImage(MakeButton("LeaderboardButton", home.transform, social.ShowLeaderboard, -130, -700).gameObject, SkinImage.ImageType.LeaderboardButton);
        SkinnedImage(MakeButton("RateButton", home.transform, social.Rate, 130, -700).gameObject, SkinImage.ImageType.RateButton);
        SkinnedImage(MakeButton("ShareButton", home.transform, social.Share, 380, -700).gameObject, SkinImage.ImageType.ShareButton);

        // After the home screen, which gives a first launch its coins before the labels are read.
        GameObject coinObject = Ui("Coin", canvas, -380, 880);
        coinObject.AddComponent<AudioSource>();
        CoinManager coins = coinObject.AddComponent<CoinManager>();
        coins.hexCoinImage = Ui("HexCoinImage", coinObject.transform);
        coins.hexCoinImage.AddComponent<Image>().sprite = blank;
        coins.hexCoinAnim = Ui("HexCoinAnim", coinObject.transform);
        coins.hexCoinAnim.AddComponent<Image>().sprite = blank;
        coins.hexCoinAnimator = coins.hexCoinAnim.AddComponent<Animator>();
        // The home manager is handed the coin manager only after both exist.
        homeManager.coinManager = coins;

        // ---- HUD ----
        GameObject hudObject = Panel("HUD", canvas);
        // The HUD starts hidden. PanelManager is given it further down.
        hudObject.SetActive(false);
        HUD hud = hudObject.AddComponent<HUD>();
        HUDLayout hudLayout = hudObject.AddComponent<HUDLayout>();
        GameObject header = Ui("Header", hudObject.transform, 0, 860);
        // The footer is anchored at the bottom center, 320 units up. The header uses the default
        // center anchor, 860 units up.
        GameObject footer = Ui("Footer", hudObject.transform, 0, 320, 0.5f, 0);
        hudLayout.header = (RectTransform)header.transform;
        hudLayout.footer = (RectTransform)footer.transform;
        scoreManager.scoreText = SkinnedText(Label("ScoreText", header.transform, "0"), SkinText.TextTypes.GameplayText);
        Button hudCoinButton = MakeButton("CoinButton", header.transform, hud.OnClickCoinButton, 380, 0);
        Text hudCoinText = SkinnedText(Label("CoinText", hudCoinButton.transform, ""), SkinText.TextTypes.CoinText);
        SkinnedImage(MakeButton("PauseButton", header.transform, hud.OnClickPauseButton, -420, 0).gameObject, SkinImage.ImageType.PauseButton);
        SkinnedImage(MakeButton("SkinButton", header.transform, hud.OnClickChangeSkinButton, -280, 0).gameObject, SkinImage.ImageType.SkinChangeButton);

        SurpriseBoxController surpriseBox = null;
        // The handler is a lambda over the local variable because the controller goes on the
        // button's own object, which exists only once MakeButton returns. The variable is read at
        // click time, by which point the next line has set it. Trash, hammer and undo below use
        // the same pattern.
        Button surpriseBoxButton = MakeButton("SurpriseBoxButton", header.transform, () => surpriseBox.ClickSurpriseBox(), 0, -150);
        surpriseBox = surpriseBoxButton.gameObject.AddComponent<SurpriseBoxController>();
        surpriseBox.animator = surpriseBoxButton.gameObject.AddComponent<Animator>();
        surpriseBox.mask = (RectTransform)Ui("Mask", surpriseBoxButton.transform, 0, -140).transform;
        surpriseBox.surpriseBoxActive = (RectTransform)Ui("SurpriseBoxActive", surpriseBoxButton.transform, 0, 140).transform;

        TrashController trash = null;
        // The trash button is placed 300 units left of the footer's center, the hammer at its
        // center and undo 300 right.
        Button trashButton = MakeButton("TrashButton", footer.transform, () => trash.TrashClick(), -300, 0);
        SkinnedImage(trashButton.gameObject, SkinImage.ImageType.GamePlayButton);
        trashButton.gameObject.AddComponent<AudioSource>();
        trash = trashButton.gameObject.AddComponent<TrashController>();
        trash.bgHexImage = Icon("Icon", trashButton.transform);
        trash.capImage = Icon("Cap", trashButton.transform);
        trash.priceText = SkinnedText(Label("PriceText", trashButton.transform, "", 0, -80), SkinText.TextTypes.PowerUpQtyText);

        HammerController hammer = null;
        Button hammerButton = MakeButton("HammerButton", footer.transform, () => hammer.ClickHammer(), 0, 0);
        SkinnedImage(hammerButton.gameObject, SkinImage.ImageType.GamePlayButton);
        hammerButton.gameObject.AddComponent<Animator>();
        hammerButton.gameObject.AddComponent<AudioSource>();
        hammer = hammerButton.gameObject.AddComponent<HammerController>();
        Icon("Icon", hammerButton.transform);
        // The hammer's hit animation is a child of the HUD, not the footer, and is centered on the
        // screen.
        GameObject hammerAnim = Ui("HammerAnim", hudObject.transform, 0, 0);
        SkinnedImage(hammerAnim, SkinImage.ImageType.HammerAnim);
        hammer.hammerHitAnin = hammerAnim.AddComponent<Animator>();
        hammer.hammerPositionAnim = (RectTransform)hammerAnim.transform;

        UndoController undo = null;
        Button undoButton = MakeButton("UndoButton", footer.transform, () => undo.UndoClick(), 300, 0);
        SkinnedImage(undoButton.gameObject, SkinImage.ImageType.GamePlayButton);
        // Only the undo button gets a CanvasGroup. Its Button and the grid are handed to
        // UndoController directly.
        undoButton.gameObject.AddComponent<CanvasGroup>();
        undo = undoButton.gameObject.AddComponent<UndoController>();
        undo.undoButton = undoButton;
        undo.hexGridManager = grid;
        undo.undoIcon = Icon("UndoIcon", undoButton.transform);
        // The quantity badge sits 60 units up and right of the undo icon, and its Number label is
        // a child of the badge.
        undo.hexBtnBg = SkinnedImage(Ui("HexBtnBg", undoButton.transform, 60, 60), SkinImage.ImageType.PowerUpQtyBg);
        undo.number = SkinnedText(Label("Number", undo.hexBtnBg.transform, ""), SkinText.TextTypes.PowerUpQtyText);
        undo.video = Icon("Video", undoButton.transform);

        GameObject tutorial = Ui("Tutorial", hudObject.transform);
        TipController tips = tutorial.AddComponent<TipController>();
        tips.animator = tutorial.AddComponent<Animator>();
        // Each Add pairs a trigger name with a state name. TipThumbDrag is paired with a state of
        // the same name, TipThumbTap with TipThumb, and Stop with Stopped.
        tips.animator.triggerStates.Add("TipThumbDrag", "TipThumbDrag");
        tips.animator.triggerStates.Add("TipThumbTap", "TipThumb");
        tips.animator.triggerStates.Add("Stop", "Stopped");
        tips.thumb = Icon("Thumb", tutorial.transform).gameObject;
        // The label is a child of the thumb, so it is hidden and shown together with it.
        Label("Hint", tips.thumb.transform, "the tutorial's hand: drag the group up, then tap it");
        tips.thumb.SetActive(false);
        tips.rotateArrowAnimation = Node("RotateArrow", tutorial.transform);
        tips.rotateArrowAnimation.transform.position = RotatorSpot;

        // ---- game over ----
        GameObject gameOver = Panel("GameOverPanel", canvas);
        // The game over panel starts hidden. Its animator has the two triggers GameOverRevive and
        // GameOver registered.
        gameOver.SetActive(false);
        SkinnedImage(gameOver, SkinImage.ImageType.GameOverPanel);
        Animator gameOverAnimator = gameOver.AddComponent<Animator>();
        gameOverAnimator.triggerStates.Add("GameOverRevive", "GameOverRevive");
        gameOverAnimator.triggerStates.Add("GameOver", "GameOver");
        GameOverManager gameOverManager = gameOver.AddComponent<GameOverManager>();
        GameOverLayout gameOverLayout = gameOver.AddComponent<GameOverLayout>();
        gameOverManager.scoreText = SkinnedText(Label("ScoreText", gameOver.transform, "", 0, 500), SkinText.TextTypes.GameOverScoreText);
        gameOverManager.bestScoreText = SkinnedText(Label("BestScoreText", gameOver.transform, "", 0, 400), SkinText.TextTypes.BestScoreText);
        gameOverManager.reviveText = Label("ReviveText", gameOver.transform, "Revive?", 0, 200).gameObject;
        gameOverManager.reviveButton = MakeButton("ReviveButton", gameOver.transform, gameOverManager.OnClickReviveButton, 0, 0).gameObject;
        SkinnedImage(gameOverManager.reviveButton, SkinImage.ImageType.ReviveButton);
        gameOverManager.tapToContinueButton = MakeButton("TapToContinueButton", gameOver.transform, gameOverManager.OnClickTapToContinueButton, 0, -200).gameObject;
        SkinnedText(Label("Text", gameOverManager.tapToContinueButton.transform, "Tap to continue"), SkinText.TextTypes.TapToContinueText);
        // Retry takes the revive button's spot at the center and starts hidden.
        gameOverManager.retryButton = MakeButton("RetryButton", gameOver.transform, gameOverManager.OnClickRetryButton, 0, 0).gameObject;
        SkinnedImage(gameOverManager.retryButton, SkinImage.ImageType.RetryButton);
        gameOverManager.retryButton.SetActive(false);
        // The bottom row is anchored at the bottom center, 300 units up. Its four buttons are
        // spread 250 to 260 units apart around it.
        GameObject bottomButtons = Ui("BottomButtons", gameOver.transform, 0, 300, 0.5f, 0);
        gameOverLayout.bottomButtons = (RectTransform)bottomButtons.transform;
        Button gameOverNoAds = MakeButton("NoAdsButton", bottomButtons.transform, gameOverManager.OnClickRemoveAds, -380, 0);
        SkinnedImage(gameOverNoAds.gameObject, SkinImage.ImageType.NoAdsButton);
        SkinnedImage(MakeButton("LeaderboardButton", bottomButtons.transform, gameOverManager.OnClickLeaderboardButton, -130, 0).gameObject, SkinImage.ImageType.LeaderboardButton);
        SkinnedImage(MakeButton("ShareButton", bottomButtons.transform, gameOverManager.OnClickShareButton, 130, 0).gameObject, SkinImage.ImageType.ShareButton);
        SkinnedImage(MakeButton("RateButton", bottomButtons.transform, gameOverManager.OnClickRateButton, 380, 0).gameObject, SkinImage.ImageType.RateButton);
        // The game over manager reads coins and the surprise box through these two fields, both
        // built above.
        gameOverManager.coinManager = coins;
        gameOverManager.surpriseBoxController = surpriseBox;

        // ---- shop ----
        GameObject shopObject = Panel("ShopPanel", canvas);
        shopObject.SetActive(false);
        Shop shop = shopObject.AddComponent<Shop>();
        shop.coinManager = coins;
        Text shopCoinText = SkinnedText(Label("CoinText", shopObject.transform, "", 380, 880), SkinText.TextTypes.CoinText);
        shop.coinPack0Button = MakeButton("CoinPack0Button", shopObject.transform, shop.OnClickCoinPack0, 0, 400);
        // Only the first coin pack gets a ButtonInternetCheck.
        shop.coinPack0Button.gameObject.AddComponent<ButtonInternetCheck>();
        MakeButton("CoinPack1Button", shopObject.transform, shop.OnClickCoinPack1, 0, 200);
        MakeButton("CoinPack2Button", shopObject.transform, shop.OnClickCoinPack2, 0, 0);
        MakeButton("CoinPack3Button", shopObject.transform, shop.OnClickCoinPack3, 0, -200);
        MakeButton("CoinPack4Button", shopObject.transform, shop.OnClickCoinPack4, 0, -400);
        MakeButton("CloseButton", shopObject.transform, shop.OnClickCloseButton, 420, 700);
        // The home, HUD and shop coin labels are handed over together. This comes after the shop
        // because the shop label is the last of the three to exist.
        coins.coinTexts = new[] { homeManager.coin, hudCoinText, shopCoinText };

        // ---- starter pack ----
        GameObject starterPack = Panel("StarterPackPanel", canvas);
        starterPack.SetActive(false);
        StarterPackManager starterPackManager = starterPack.AddComponent<StarterPackManager>();
        starterPackManager.homeManager = homeManager;
        Label("OfferText", starterPack.transform, "1000 coins + 20 undos", 0, 200);
        MakeButton("PurchaseButton", starterPack.transform, starterPackManager.OnClickPurchaseButton, 0, -200);
        MakeButton("CloseButton", starterPack.transform, starterPackManager.OnClickCloseButton, 420, 700);

        // ---- daily bonus ----
        GameObject dailyBonus = Panel("DailyBonusPanel", canvas);
        dailyBonus.SetActive(false);
        DailyBonusManager dailyBonusManager = dailyBonus.AddComponent<DailyBonusManager>();
        dailyBonusManager.coinManager = coins;
        // Both bonus labels share one spot and start hidden.
        dailyBonusManager.coinBonus = Label("CoinBonus", dailyBonus.transform, "50 coins", 0, 200).gameObject;
        dailyBonusManager.coinBonus.SetActive(false);
        dailyBonusManager.undoBonus = Label("UndoBonus", dailyBonus.transform, "2 undos", 0, 200).gameObject;
        dailyBonusManager.undoBonus.SetActive(false);
        MakeButton("CollectButton", dailyBonus.transform, dailyBonusManager.OnClickCollectButton, -200, -200);
        dailyBonusManager.doubleRVButton = MakeButton("DoubleButton", dailyBonus.transform, dailyBonusManager.OnClickDoubleButton, 200, -200);
        MakeButton("CloseButton", dailyBonus.transform, dailyBonusManager.OnClickCloseButton, 420, 700);

        // ---- pause ----
        // Before the settings it opens: Escape reaches the pause panel first, which then sees
        // that settings, not itself, is the newest popup.
        GameObject pause = Panel("PausePanel", canvas);
        pause.SetActive(false);
        PausePanel pausePanel = pause.AddComponent<PausePanel>();
        MakeButton("ResumeButton", pause.transform, pausePanel.OnClikResumeButton, 0, 200);
        MakeButton("ReplayButton", pause.transform, pausePanel.OnClickReplayButton, 0, 0);
        MakeButton("HomeButton", pause.transform, pausePanel.OnClickHomeButton, 0, -200);
        MakeButton("SettingsButton", pause.transform, pausePanel.OnClikSettingsButton, 0, -400);
        MakeButton("CloseButton", pause.transform, pausePanel.OnClikCloseButton, 420, 700);

        // ---- settings ----
        GameObject settings = Panel("SettingsPanel", canvas);
        settings.SetActive(false);
        SettingsPanel settingsPanel = settings.AddComponent<SettingsPanel>();
        // The third argument is isMusic: the sound toggle gets false, the music toggle true.
        MakeToggle("SoundToggle", settings.transform, false, 0, 400);
        MakeToggle("MusicToggle", settings.transform, true, 0, 200);
        Button gpgsButton = MakeButton("GpgsButton", settings.transform, settingsPanel.OnClickGPGSButton, 0, 0);
        settingsPanel.GpgsButton = gpgsButton.GetComponent<Image>();
        // The sign-in and sign-out sprites are separate 1 × 1 textures. Their names are the only
        // thing telling them apart.
        settingsPanel.SignInImage = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0, 0, 1, 1), Vector2.zero);
        settingsPanel.SignInImage.name = "SignIn";
        settingsPanel.SignOutImage = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0, 0, 1, 1), Vector2.zero);
        settingsPanel.SignOutImage.name = "SignOut";
        // Restore purchases is wired to the Purchaser on the canvas, not to the settings panel.
        // Settings is closed through PanelManager.
        settingsPanel.restorePurchase = MakeButton("RestorePurchaseButton", settings.transform, purchaser.RestorePurchases, 0, -200).gameObject;
        MakeButton("MoreAppsButton", settings.transform, settingsPanel.OnClickMoreAppsButton, 0, -400);
        MakeButton("TermsButton", settings.transform, settingsPanel.OnClickTOUButton, -200, -600);
        MakeButton("PrivacyButton", settings.transform, settingsPanel.OnClickPPButton, 200, -600);
        MakeButton("CloseButton", settings.transform, panels.CloseSettingsPanel, 420, 700);

        // ---- warning ----
        GameObject warning = Panel("WarningPanel", canvas);
        warning.SetActive(false);
        WarningPanel warningPanel = warning.AddComponent<WarningPanel>();
        warningPanel.unhappyIcon = Icon("UnhappyIcon", warning.transform).gameObject;
        warningPanel.warningText = Label("WarningText", warning.transform, "", 0, -100);
        MakeButton("CloseButton", warning.transform, warningPanel.OnClickCloseButton, 0, -400);

        // ---- welcome back ----
        GameObject welcome = Panel("WelcomeBackPanel", canvas);
        welcome.SetActive(false);
        WelcomeBack welcomeBack = welcome.AddComponent<WelcomeBack>();
        Label("Text", welcome.transform, "Welcome back!", 0, 200);
        MakeButton("ResumeButton", welcome.transform, welcomeBack.OnClickResumeButton, 0, 0);
        MakeButton("ReplayButton", welcome.transform, welcomeBack.OnClickReplayButton, 0, -200);

        // ---- surprise box ----
        GameObject box = Panel("SurpriseBoxPanel", canvas);
        box.SetActive(false);
        SurpriseBoxPanel boxPanel = box.AddComponent<SurpriseBoxPanel>();
        boxPanel.surpriseBoxPanelImage = box.AddComponent<Image>();
        boxPanel.surpriseBoxController = surpriseBox;
        boxPanel.undoController = undo;
        // The win panel holds the video and close buttons, and the prize panel holds the get
        // button. The prize panel starts hidden, so the win panel shows first.
        boxPanel.winAPrizePanel = Ui("WinAPrizePanel", box.transform);
        boxPanel.popUpImage = Icon("PopUp", boxPanel.winAPrizePanel.transform);
        boxPanel.rVideoButton = MakeButton("VideoButton", boxPanel.winAPrizePanel.transform, boxPanel.ClickRVideo, 0, -300);
        MakeButton("CloseButton", boxPanel.winAPrizePanel.transform, boxPanel.ClickClose, 420, 700);
        boxPanel.prizePanel = Ui("PrizePanel", box.transform);
        boxPanel.getButton = MakeButton("GetButton", boxPanel.prizePanel.transform, boxPanel.ClickGet, 0, -300);
        boxPanel.prizePanel.SetActive(false);
        boxPanel.boxOpened = Icon("BoxOpened", box.transform).gameObject;
        boxPanel.boxOpenedWithCard = Icon("BoxOpenedWithCard", box.transform).gameObject;
        boxPanel.boxOpenedWithCard.SetActive(false);
        // The prize card sits 65 units above the box's center. Its image starts disabled, and the
        // card-with-box picture starts hidden.
        GameObject prizeCard = Ui("PrizeCard", box.transform, 0, 65);
        boxPanel.prizeCard = prizeCard.AddComponent<Image>();
        boxPanel.prizeCard.enabled = false;
        boxPanel.prizeCardRect = (RectTransform)prizeCard.transform;
        boxPanel.cardCoin = Ui("CardCoin", prizeCard.transform);
        Label("Amount", boxPanel.cardCoin.transform, "");
        boxPanel.cardUndo = Ui("CardUndo", prizeCard.transform);
        Label("Amount", boxPanel.cardUndo.transform, "");
        // The prize card controller shares the card children made just above. It and the box panel
        // hold references to each other, and both reach the undo controller.
        PrizeCardController prizeCardController = prizeCard.AddComponent<PrizeCardController>();
        prizeCardController.cardCoin = boxPanel.cardCoin;
        prizeCardController.cardUndo = boxPanel.cardUndo;
        prizeCardController.undoController = undo;
        prizeCardController.coinManager = coins;
        prizeCardController.boxOpened = boxPanel.boxOpened;
        prizeCardController.surpriseBoxPanel = boxPanel;
        boxPanel.prizeCardController = prizeCardController;
        // The controller receives the panel's GameObject, while the panel was given the controller
        // earlier. The link goes both ways.
        surpriseBox.surpriseBoxPanel = box;

        // ---- loading ----
        GameObject loading = Panel("LoadingPanel", canvas);
        loading.SetActive(false);
        // The loading panel starts hidden, and the Loading script sits on its spinner image.
        Icon("Spinner", loading.transform).gameObject.AddComponent<Loading>();

        // PanelManager is filled only once every panel exists. The loading and surprise box panels
        // are not among them; the purchaser and the surprise box controller hold those instead.
        panels.homePanel = home;
        panels.hudPanel = hudObject;
        panels.gameOverPanel = gameOver;
        panels.shopPanel = shopObject;
        panels.starterPackPanel = starterPack;
        panels.dailyBonusPanel = dailyBonus;
        panels.settingsPanel = settings;
        panels.pausePanel = pause;
        panels.warningPanel = warning;
        panels.welcomeBackPanel = welcome;
        // Both No Ads buttons, from the home screen and the game over panel, go to the purchaser
        // as one array.
        purchaser.removeAdsButtons = new[] { homeNoAds.gameObject, gameOverNoAds.gameObject };
        purchaser.loadingPanel = loading;
        purchaser.coinManager = coins;
        purchaser.homeManager = homeManager;
        gameManager.coinManager = coins;
        gameManager.hexGridManager = grid;

        // ---- prefabs ----
        GameObject hexagon = Node("Hexagon", null, typeof(AudioSource));
        hexagon.AddComponent<Hex>().maxHexSound = silence;
        undo.hexagon = grid.hexagonPrefab = Prefab(hexagon);

        // The four arrays are indexed by tile number minus one, so number 1 is index 0 and number
        // 9 is index 8.
        grid.hexPrefabs = new GameObject[9];
        grid.hexColorPrefabs = new GameObject[9];
        grid.hexShadowPrefabs = new GameObject[9];
        grid.hexColors = new Color[9];
        for (int n = 1; n <= 9; n++)
        {
            // Hex1 + n - 1 is the enum value n - 1 places past Hex1, so n = 3 gives Hex1 + 2. The
            // same holds for HexColor1 and HexShadow1.
            grid.hexPrefabs[n - 1] = Prefab(SkinnedSprite(Node("Hex" + n, null), SkinSprite.SpriteTypes.Hex1 + n - 1));
            grid.hexColorPrefabs[n - 1] = Prefab(SkinnedSprite(Node("HexColor" + n, null), SkinSprite.SpriteTypes.HexColor1 + n - 1));
            GameObject shadow = SkinnedSprite(Node("HexShadow" + n, null), SkinSprite.SpriteTypes.HexShadow1 + n - 1);
            shadow.AddComponent<HexShadow>().hexNumber = n;
            grid.hexShadowPrefabs[n - 1] = Prefab(shadow);
            // Colors darken with the number. n = 1 is 10% toward black, about (0.9, 0.9, 0.9), and
            // n = 9 is 90%, about (0.1, 0.1, 0.1).
            grid.hexColors[n - 1] = Color.Lerp(Color.white, Color.black, n / 10f);

            // Connection prefabs reuse the HexColor sprite type of the same number and are
            // appended to connectionsPref in order from 1 to 9.
            GameObject connection = SkinnedSprite(Node("Connection" + n, null), SkinSprite.SpriteTypes.HexColor1 + n - 1);
            connection.AddComponent<ConnectionController>();
            connectionManager.connectionsPref.Add(Prefab(connection));
        }

        GameObject bomb = SkinnedSprite(Node("Hex9Bomb", null, typeof(AudioSource)), SkinSprite.SpriteTypes.HexBomb);
        // The bomb's Animator is added already disabled, and its appear sound is the silent clip.
        bomb.AddComponent<Animator>().enabled = false;
        bomb.AddComponent<HexBomb>().boomAppear = silence;
        grid.hex9Bomb = Prefab(bomb);

        GameObject combo = Node("Combo", null);
        // The RectTransform is added before the Text, so the combo prefab is a UI element.
        combo.AddComponent<RectTransform>();
        SkinnedText(combo.AddComponent<Text>(), SkinText.TextTypes.ComboText);
        combo.AddComponent<ComboControl>();
        comboManager.comboPrefab = Prefab(combo);

        GameObject hammerX = SkinnedSprite(Node("HammerX", null), SkinSprite.SpriteTypes.HammerX);
        hammerX.AddComponent<HammerXController>();
        // The hammer receives the X marker as a prefab. The trash animation below becomes a prefab
        // the same way, as a sprite with no script.
        hammer.circleRotating = Prefab(hammerX);

        trash.trashAnimPreb = Prefab(SkinnedSprite(Node("TrashAnim", null), SkinSprite.SpriteTypes.ReplaceAnimBg));

        // Tile 0 sits at the group's own position: HexGroup3 is a diagonal line with tile 0 in the
        // middle; HexGroup4 has tile 1 above tile 0, tile 2 lower right and tile 3 lower left.
        grid.hexGroupPrefabs = new[]
        {
            GroupPrefab("HexGroup3", new Vector2(0, 0), new Vector2(ColumnWidth, RowHeight), new Vector2(-ColumnWidth, -RowHeight)),
            GroupPrefab("HexGroup4", new Vector2(0, 0), new Vector2(0, 2 * RowHeight), new Vector2(ColumnWidth, -RowHeight), new Vector2(-ColumnWidth, -RowHeight)),
        };
        // The grid's remaining links are set last, once every controller it reads has been built.
        grid.rotator = rotator;
        grid.trashController = trash;
        grid.hammerController = hammer;
        grid.undoController = undo;
        grid.surpriseBoxController = surpriseBox;
        grid.coinManager = coins;
        grid.connectionManager = connectionManager;
    }

    static GameObject GroupPrefab(string name, params Vector2[] tiles)
    {
        // The root is tagged HexGroup and placed at RotatorSpot. Offsets are local to the Hexs
        // child, which Node leaves at the root's own position.
        GameObject root = Node(name, null, typeof(AudioSource));
        root.tag = "HexGroup";
        root.transform.position = RotatorSpot;
        GameObject hexs = Node("Hexs", root.transform);
        foreach (Vector2 offset in tiles)
        {
            GameObject tile = Node("Hexagon", hexs.transform, typeof(AudioSource));
            tile.AddComponent<Hex>().maxHexSound = silence;
            tile.transform.localPosition = offset;
        }
        // HexGroup is added after Shadows exists. The shadows controller is then linked to both
        // the group and its tile holder before HexGroupControl is added.
        ShadowsController shadows = Node("Shadows", root.transform).AddComponent<ShadowsController>();
        HexGroup group = root.AddComponent<HexGroup>();
        group.hexs = hexs;
        shadows.hexGroup = group;
        shadows.hexs = hexs;
        HexGroupControl control = root.AddComponent<HexGroupControl>();
        control.shadowsController = shadows;
        control.rotateSound = silence;
        return Prefab(root);
    }

    static SkinData NewSkin(string name, Color baseColor, Color ink)
    {
        SkinData skin = ScriptableObject.CreateInstance<SkinData>();
        skin.name = name;
        // Reflection walks the public instance fields: every Sprite field gets the blank sprite
        // and every Color field gets the ink. skinName and baseColor are written afterwards, so
        // for "Dark", baseColor ends up (0.13, 0.14, 0.2) while every other color is (0.9, 0.9,
        // 0.95).
        foreach (FieldInfo field in typeof(SkinData).GetFields())
        {
            if (field.FieldType == typeof(Sprite))
            {
                field.SetValue(skin, blank);
            }
            else if (field.FieldType == typeof(Color))
            {
                field.SetValue(skin, ink);
            }
        }
        skin.skinName = name;
        skin.baseColor = baseColor;
        return skin;
    }

    /// <summary>
    /// The fields keep what EngineHost.MakePrefab returns, not the object that was passed in.
    /// </summary>
    static GameObject Prefab(GameObject go) => EngineHost.MakePrefab(go);

    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // With worldPositionStays false, the child keeps its local position, so an offset set
            // later is relative to the parent. Components are then added in argument order.
            go.transform.SetParent(parent, false);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>A UI element at (x, y) from its anchor, given as a fraction of the parent's rectangle.</summary>
    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float anchorX = 0.5f, float anchorY = 0.5f)
    {
        GameObject go = Node(name, parent);
        RectTransform rect = go.AddComponent<RectTransform>();
        // Setting anchorMin equal to anchorMax anchors to a single point, so (x, y) offsets from
        // that point. For example, the footer's anchor (0.5, 0) is the parent's bottom center.
        rect.anchorMin = rect.anchorMax = new Vector2(anchorX, anchorY);
        rect.anchoredPosition = new Vector2(x, y);
        return go;
    }

    /// <summary>A full-screen panel of the reference size.</summary>
    static GameObject Panel(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        ((RectTransform)go.transform).sizeDelta = ReferenceScreen;
        return go;
    }

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        Text label = Ui(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Icon(string name, Transform parent)
    {
        Image image = Ui(name, parent).AddComponent<Image>();
        image.sprite = blank;
        return image;
    }

    static Button MakeButton(string name, Transform parent, UnityAction onClick, float x, float y)
    {
        GameObject go = Ui(name, parent, x, y);
        // The Image goes on first with the blank sprite. SkinnedImage later finds and reuses it
        // rather than adding a second one.
        go.AddComponent<Image>().sprite = blank;
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static void MakeToggle(string name, Transform parent, bool isMusic, float x, float y)
    {
        GameObject go = Ui(name, parent, x, y);
        Toggle toggle = go.AddComponent<Toggle>();
        SoundToggle soundToggle = go.AddComponent<SoundToggle>();
        soundToggle.isMusic = isMusic;
        soundToggle.soundOnImage = Icon("OnImage", go.transform).gameObject;
        soundToggle.soundOffImage = Icon("OffImage", go.transform).gameObject;
        // The listener ignores the new value, so SoundToggle.OnValueChanged runs on every change,
        // including the ones Click makes by flipping isOn.
        toggle.onValueChanged.AddListener(isOn => soundToggle.OnValueChanged());
    }

    static Image SkinnedImage(GameObject go, SkinImage.ImageType type)
    {
        // An existing Image is reused, so a button keeps the one MakeButton gave it. The skin type
        // is attached alongside it.
        Image image = go.GetComponent<Image>() ?? go.AddComponent<Image>();
        go.AddComponent<SkinImage>().imageType = type;
        return image;
    }

    static Text SkinnedText(Text text, SkinText.TextTypes type)
    {
        text.gameObject.AddComponent<SkinText>().textType = type;
        return text;
    }

    static GameObject SkinnedSprite(GameObject go, SkinSprite.SpriteTypes type)
    {
        // Each sprite object gets the blank sprite plus its skin type. The object is returned so
        // calls can nest inside Prefab or Node chains.
        go.AddComponent<SpriteRenderer>().sprite = blank;
        go.AddComponent<SkinSprite>().spriteType = type;
        return go;
    }
}
