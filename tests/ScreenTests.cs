// The screens around the board: shop, starter pack, purchases, home, pause, settings, skins,
// social, leaving and coming back, layouts and the Android bridge; then the rules they rest on.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    /// <summary>
    /// Reads the live coin count from the coin manager, not from prefs, so it shows the state in
    /// memory.
    /// </summary>
    static int Coins => GameManager.Instance.coinManager.Coin;

    static string Text(string path) => Find<Text>(path).text;

    /// <summary>
    /// The music plays from the source on the persistent object, so its mute flag follows the music
    /// toggle.
    /// </summary>
    static AudioSource Music => Find<AudioSource>("DontDestroyOnloadObject");

    /// <summary>The board rows and the next group as the screen prints them.</summary>
    static string BoardOnScreen() => string.Join("\n", GamePlayer.Screen().Split('\n').Skip(1).Take(17));

    [Fact]
    public void ShopVideoGives25CoinsAndADeclinedCoinPackNothing()
    {
        PrefsTutorialDone();
        Launch();
        Run("click Canvas/HomePanel/CoinButton");
        // Pack 0 is a video that adds 25 coins, 100 + 25 = 125, and closes the shop.
        Run("click Canvas/ShopPanel/CoinPack0Button");
        Assert.Contains("[ads] rewarded video shown", TakeOutput());
        Assert.Equal(125, Coins);
        Assert.Equal("125", Text("Canvas/HomePanel/CoinButton/CoinText"));
        Assert.False(Active("Canvas/ShopPanel"));

        Run("click Canvas/HomePanel/CoinButton");
        Assert.Equal("125", Text("Canvas/ShopPanel/CoinText"));
        // The video pack can be used again right away.
        Assert.True(Find<Button>("Canvas/ShopPanel/CoinPack0Button").interactable);
        // In this run the purchase does not complete, so no transaction is logged, no coins are
        // added and the shop stays open.
        Run("click Canvas/ShopPanel/CoinPack3Button");
        string output = TakeOutput();
        Assert.Contains("[billing] purchase of " + Purchaser.productIDCoinPack3 + " did not complete", output);
        Assert.DoesNotContain("[analytics] transaction", output);
        Assert.Equal(125, Coins);
        Assert.True(Active("Canvas/ShopPanel"));
    }

    [Fact]
    public void StarterPackPopupButtonCountdownCloseCounterAndDeclinedPurchase()
    {
        // GameCount 1 opens the starter pack at launch.
        PrefsTutorialDone(("GameCount", 1));
        Launch();
        Assert.True(Active("Canvas/StarterPackPanel"));

        // A declined purchase grants neither coins nor undos and leaves the panel open.
        Run("click Canvas/StarterPackPanel/PurchaseButton");
        Assert.Contains("[billing] purchase of " + Purchaser.productIDStarterPack + " did not complete", TakeOutput());
        Assert.Equal(100, Coins);
        Assert.Equal(0, UndoController.UndoQty());
        Assert.True(Active("Canvas/StarterPackPanel"));

        // Each close adds one to the close counter and puts a zooming button on the home screen.
        Run("click Canvas/StarterPackPanel/CloseButton");
        Assert.False(Active("Canvas/StarterPackPanel"));
        Assert.Equal(1, PlayerPrefs.GetInt("starterPackCloseCounter"));
        Assert.True(Active("Canvas/HomePanel/StarterPackButton"));
        Assert.True(Find<Animator>("Canvas/HomePanel/StarterPackButton").GetBool("zoom"));
        // The countdown starts at 48 hours when the panel is closed, and by the time it is read it
        // shows one minute less.
        Assert.Equal("1d 23h 59m", Text("Canvas/HomePanel/StarterPackButton/TimerText"));

        // The button reopens the panel. Closing it again makes the counter 2 and keeps the button.
        Run("click Canvas/HomePanel/StarterPackButton");
        Assert.True(Active("Canvas/StarterPackPanel"));
        Run("click Canvas/StarterPackPanel/CloseButton");
        Assert.Equal(2, PlayerPrefs.GetInt("starterPackCloseCounter"));
        Assert.True(Active("Canvas/HomePanel/StarterPackButton"));
    }

    [Fact]
    public void RemoveAdsAndRestorePurchasesDeclined()
    {
        PrefsTutorialDone();
        Launch();
        GameManager game = GameManager.Instance;
        TakeOutput();
        Run("click Canvas/HomePanel/NoAdsButton");
        Assert.Contains("[billing] purchase of " + Purchaser.productIDRemoveAds + " did not complete", TakeOutput());
        Assert.True(Active("Canvas/HomePanel/NoAdsButton"));

        Run("click Canvas/HomePanel/SettingsButton");
        // The restore button is hidden on this platform, so the test has to show it before
        // clicking it.
        Assert.False(Active("Canvas/SettingsPanel/RestorePurchaseButton"));
        // The scene wires the button, but SettingsPanel.OnEnable hides it on this platform: it is
        // shown as a platform that offers restoring would, then clicked.
        Find<SettingsPanel>("Canvas/SettingsPanel").restorePurchase.SetActive(true);
        Run("click Canvas/SettingsPanel/RestorePurchaseButton");
        Assert.Contains("[billing] restore of " + Purchaser.productIDRemoveAds + ": nothing to restore", TakeOutput());
        // The same GameManager instance shows that the restore did not reload the scene. Compare
        // the replay below, which makes a new one.
        Assert.Same(game, GameManager.Instance);
        Assert.True(Active("Canvas/SettingsPanel"));
        Assert.False(Active("Canvas/WarningPanel"));
        Assert.Equal(100, Coins);
    }

    [Fact]
    public void HomeVideoGives25Coins()
    {
        PrefsTutorialDone();
        Launch();
        TakeOutput();
        // The home video adds 25 coins and the button stays usable.
        Run("click Canvas/HomePanel/CoinRVButton");
        Assert.Contains("[ads] rewarded video shown", TakeOutput());
        Assert.Equal(125, Coins);
        Assert.Equal("125", Text("Canvas/HomePanel/CoinButton/CoinText"));
        Assert.True(Find<Button>("Canvas/HomePanel/CoinRVButton").interactable);
    }

    [Fact]
    public void PauseResumeSettingsReplayAndHome()
    {
        PrefsTutorialDone();
        Launch();
        Run("click PlayButton");
        Run("click Canvas/HUD/Header/PauseButton");
        Assert.True(Active("Canvas/PausePanel"));
        // Pause stops play and resume starts it again.
        Assert.False(GameManager.Instance.IsPlay());
        Run("click Canvas/PausePanel/ResumeButton");
        Assert.False(Active("Canvas/PausePanel"));
        Assert.True(GameManager.Instance.IsPlay());

        Run("click Canvas/HUD/Header/PauseButton");
        Run("click Canvas/PausePanel/SettingsButton");
        Assert.True(Active("Canvas/SettingsPanel"));
        // Closing settings opened from pause goes back to the pause panel.
        Run("click Canvas/SettingsPanel/CloseButton");
        Assert.True(Active("Canvas/PausePanel"));

        // The instance is kept so that the reload after replay can be seen.
        GameManager before = GameManager.Instance;
        TakeOutput();
        // Replay abandons the mission, shows an interstitial and reloads the scene straight into
        // play.
        Run("click Canvas/PausePanel/ReplayButton");
        string output = TakeOutput();
        Assert.Contains("[ads] interstitial IN_SCENE shown", output);
        Assert.Contains("[analytics] missionAbandoned", output);
        Assert.NotSame(before, GameManager.Instance);
        Assert.True(Active("Canvas/HUD"));
        Assert.False(Active("Canvas/HomePanel"));
        Assert.True(GameManager.Instance.IsPlay());

        Run("click Canvas/HUD/Header/PauseButton");
        // Home abandons the mission, shows the home panel and stops play.
        Run("click Canvas/PausePanel/HomeButton");
        Assert.Contains("[analytics] missionAbandoned", TakeOutput());
        Assert.True(Active("Canvas/HomePanel"));
        Assert.False(Active("Canvas/HUD"));
        Assert.False(GameManager.Instance.IsPlay());
    }

    [Fact]
    public void SettingsSoundMusicSignInAndLinks()
    {
        PrefsTutorialDone();
        Launch();
        Run("click Canvas/HomePanel/SettingsButton");
        // The sound toggle sets the listener volume to 0 and the music toggle mutes the music
        // source. Both are read back after a relaunch.
        Run("click Canvas/SettingsPanel/SoundToggle");
        Run("click Canvas/SettingsPanel/MusicToggle");
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Music.mute);
        Assert.True(Active("Canvas/SettingsPanel/SoundToggle/OffImage"));
        Assert.False(Active("Canvas/SettingsPanel/MusicToggle/OnImage"));

        Image gpgs = Find<Image>("Canvas/SettingsPanel/GpgsButton");
        // Two rounds toggle the sign-in both ways, whatever the starting state, and check that the
        // sprite follows each time.
        for (int i = 0; i < 2; i++)
        {
            bool signedIn = PublishingService.Instance.IsLoggedInGameServices();
            Assert.Equal(signedIn ? "SignOut" : "SignIn", gpgs.sprite.name);
            TakeOutput();
            Run("click Canvas/SettingsPanel/GpgsButton");
            Assert.Contains(signedIn ? "[services] signed out" : "[services] signed in", TakeOutput());
            Assert.Equal(!signedIn, PublishingService.Instance.IsLoggedInGameServices());
            Assert.Equal(signedIn ? "SignIn" : "SignOut", gpgs.sprite.name);
        }

        Run("click Canvas/SettingsPanel/TermsButton");
        Run("click Canvas/SettingsPanel/PrivacyButton");
        Run("click Canvas/SettingsPanel/MoreAppsButton");
        string output = TakeOutput();
        // Only the ends of the links are matched.
        Assert.Matches(@"\[url\] https://\S+terms_of_use", output);
        Assert.Matches(@"\[url\] https://\S+privacy_policy", output);
        Assert.Contains("[services] app shelf shown", output);

        // After quit and relaunch, the muted sound and music must come back from the prefs.
        Run("quit");
        Launch();
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Music.mute);
        Run("click Canvas/HomePanel/SettingsButton");
        Assert.True(Active("Canvas/SettingsPanel/SoundToggle/OffImage"));
        Assert.True(Active("Canvas/SettingsPanel/MusicToggle/OffImage"));
        // Turning the sound on again sets the volume back to 1.
        Run("click Canvas/SettingsPanel/SoundToggle");
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void SkinChangeIsAppliedToSkinnedObjectsAndKept()
    {
        PrefsTutorialDone();
        Launch();
        Run("click PlayButton");
        // One click of the skin button selects skin 1, and every skinned object checked here takes
        // its colors.
        SkinData dark = SkinManager.Instance.skinDatas[1];
        Run("click Canvas/HUD/Header/SkinButton");
        Assert.Equal(dark.baseColor, Camera.main.backgroundColor);
        Assert.Equal(dark.gameplayTextColor, Find<Text>("Canvas/HUD/Header/ScoreText").color);
        Assert.Equal(dark.gameplayButtonColor, Find<Image>("Canvas/HUD/Footer/TrashButton").color);
        Assert.Equal(dark.hexGridBgColor, Find<SpriteRenderer>("HexGridManager/Background").color);
        // The hidden home panel is recolored too, so it is right when it shows.
        Assert.Equal(dark.baseColor, GameManager.Instance.PanelMngr.homePanel.GetComponent<Image>().color);

        // The chosen skin comes back from the prefs after a relaunch.
        Run("quit");
        Launch();
        Assert.Equal(dark.skinName, SkinManager.Instance.SelectedSkinData.skinName);
        Assert.Equal(dark.baseColor, Camera.main.backgroundColor);
        Assert.Equal(dark.gameplayTextColor, Find<Text>("Canvas/HUD/Header/ScoreText").color);
        Assert.Equal(dark.coinTextColor, Find<Text>("Canvas/HUD/Header/CoinButton/CoinText").color);
    }

    [Fact]
    public void LeaderboardRateShareAndTheNoInternetWarning()
    {
        PrefsTutorialDone();
        Launch();
        TakeOutput();
        Run("click Canvas/HomePanel/LeaderboardButton");
        Run("click Canvas/HomePanel/RateButton");
        Run("click Canvas/HomePanel/ShareButton");
        string output = TakeOutput();
        Assert.Contains("[services] leaderboard shown", output);
        Assert.Contains("[services] rate-us dialog shown", output);

        // Sharing writes exactly one PNG to DataPath, and the share line names that file and its
        // size.
        string png = Assert.Single(Directory.GetFiles(DataPath, "*.png"));
        byte[] bytes = File.ReadAllBytes(png);
        Assert.Contains("[share] ", output);
        Assert.Contains(" | " + png + " (" + bytes.Length + " bytes)", output);
        // The file starts with the fixed 8-byte PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, bytes.Take(8));
        // IHDR's type sits at 12, after the 8-byte signature and its 4-byte length.
        Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(bytes, 12, 4));
        // IHDR stores width and height as big-endian ints, here 1080 × 1920.
        Assert.Equal(1080, BigEndian(bytes, 16));
        Assert.Equal(1920, BigEndian(bytes, 20));
        // The next chunk starts at 33: 8 bytes of signature, plus IHDR's 4 + 4 + 13 + 4 for
        // length, type, data and CRC. The test expects the pixels in a single IDAT chunk right
        // after IHDR.
        int idat = 33;
        Assert.Equal("IDAT", System.Text.Encoding.ASCII.GetString(bytes, idat + 4, 4));
        var pixels = new MemoryStream();
        // The chunk's data starts 8 bytes in, after its length and type, and is one zlib stream.
        new ZLibStream(new MemoryStream(bytes, idat + 8, BigEndian(bytes, idat)), CompressionMode.Decompress).CopyTo(pixels);
        // Each of 1920 rows has one filter byte plus 1080 × 3 bytes of color. That is 1920 × 3241
        // = 6,222,720 bytes.
        Assert.Equal(1920 * (1 + 1080 * 3), pixels.Length);
        // IEND's type lies 8 bytes from the end, before its CRC, since it carries no data.
        Assert.Equal("IEND", System.Text.Encoding.ASCII.GetString(bytes, bytes.Length - 8, 4));

        // Offline, leaderboard and rate both show the warning and reach no service.
        Run("net off");
        Run("click Canvas/HomePanel/LeaderboardButton");
        Assert.True(Active("Canvas/WarningPanel"));
        Assert.Equal("No Internet\nConnection", Text("Canvas/WarningPanel/WarningText"));
        Run("click Canvas/WarningPanel/CloseButton");
        Assert.False(Active("Canvas/WarningPanel"));
        Run("click Canvas/HomePanel/RateButton");
        Assert.True(Active("Canvas/WarningPanel"));
        Assert.DoesNotContain("[services]", TakeOutput());
    }

    /// <summary>
    /// Joins four bytes, most significant first. For example 00 00 04 38 gives 1080.
    /// </summary>
    static int BigEndian(byte[] bytes, int at) => bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];

    [Fact]
    public void LeavingMidGameAndComingBackShowsWelcomeBackWithTheBoard()
    {
        PrefsTutorialDone();
        Launch();
        Run("click PlayButton");
        // The drag goes to x 1.28, column 2 (2 × 0.64173 ≈ 1.283), so the board has tiles to
        // compare afterwards.
        Run("drag 1.93 -1.59 1.28 0.5");
        Run("wait 2");
        string board = BoardOnScreen();
        Assert.Contains("next: ", board);

        // Pausing and resuming the app brings up the welcome-back panel over the mission.
        Run("pause");
        Run("resume");
        Assert.True(Active("Canvas/WelcomeBackPanel"));
        TakeOutput();
        Run("click Canvas/WelcomeBackPanel/ResumeButton");
        // Resuming shows an interstitial and then the same board as before.
        Assert.Contains("[ads] interstitial IN_SCENE shown", TakeOutput());
        Assert.False(Active("Canvas/WelcomeBackPanel"));
        Assert.Equal(board, BoardOnScreen());

        // A relaunch with a stored board opens welcome back instead of home.
        Run("quit");
        Launch();
        Assert.True(Active("Canvas/WelcomeBackPanel"));
        Assert.False(Active("Canvas/HomePanel"));
        Assert.Equal(board, BoardOnScreen());

        // Replay abandons the mission and deletes the stored board, then starts on an empty grid.
        Run("click Canvas/WelcomeBackPanel/ReplayButton");
        Assert.Contains("[analytics] missionAbandoned", TakeOutput());
        Assert.False(PlayerPrefs.HasKey(HexGridManager.PrefsHexGridString));
        Assert.False(Active("Canvas/WelcomeBackPanel"));
        Assert.True(Grid.IsHexGridEmpty());
        Assert.True(GameManager.Instance.IsPlay());
    }

    /// <summary>
    /// A full board of 4, 5 and 6 with no two equal tiles in touch, but for the three cells the next
    /// group (1, 2, 3, as it spawns) fills when its tile 0 is dropped in column 2, and (3, 0) below.
    /// </summary>
    static string AlmostFullBoard() =>
        Board((c, r) => (c, r) == (1, 0) || (c, r) == (2, 1) || (c, r) == (3, 2) || (c, r) == (3, 0) ? 0 : 4 + r % 3);

    [Theory]
    [InlineData(1080, 2340, -2f, 510f, 300f, 0, 136)]
    [InlineData(1125, 2436, -1.8f, 510f, 380f, 64, 200)]
    public void LayoutsOnLongScreens(int width, int height, float rotatorY, float footerY, float gameOverY, int top, int bottom)
    {
        // This stored board fills up with the next group's drop, so the game ends and the
        // game-over layout can be checked.
        PrefsTutorialDone((HexGridManager.PrefsHexGridString, AlmostFullBoard()), (HexGridManager.PrefsHexGroupString, "1,2,3"));
        Launch(1, width, height);
        // Camera and scaler stay the same on both screens. Only the rotator and the panel
        // positions change with the height.
        Assert.Equal(6f, Camera.main.orthographicSize);
        Assert.Equal(1.8f, Camera.main.transform.position.y);
        Assert.Equal(0f, Find<CanvasScaler>("Canvas").matchWidthOrHeight);
        Assert.Equal(rotatorY, Grid.rotator.transform.position.y, 3);
        Assert.Equal(940f, ((RectTransform)GameObject.Find("Canvas/HUD/Header").transform).anchoredPosition.y);
        Assert.Equal(footerY, ((RectTransform)GameObject.Find("Canvas/HUD/Footer").transform).anchoredPosition.y);

        Run("click Canvas/WelcomeBackPanel/ResumeButton");
        // The drag starts at this screen's rotator y and ends at column 2 (2 × 0.64173 = 1.28346).
        Run(FormattableString.Invariant($"drag 1.93 {rotatorY} 1.28346 0.5"));
        Run("wait 2");
        Assert.True(Active("Canvas/GameOverPanel"));
        Assert.Equal(gameOverY, ((RectTransform)GameObject.Find("Canvas/GameOverPanel/BottomButtons").transform).anchoredPosition.y);

        // The home panel's padding is read after a fresh launch at the same size.
        Run("quit");
        Launch(1, width, height);
        RectOffset padding = Find<VerticalLayoutGroup>("Canvas/HomePanel").padding;
        Assert.Equal((top, bottom), (padding.top, padding.bottom));
    }

    [Fact]
    public void AndroidBridgeAlertAndShare()
    {
        Launch();
        TakeOutput();
        // Each Android call is logged, and the list checks them and their order exactly.
        AndroidBridge.ShowAlertMessage("Title", "Message");
        string builder = "[android] android.app.AlertDialog$Builder.";
        Assert.Equal(new[]
        {
            "[android] com.unity3d.player.UnityPlayer.currentActivity.runOnUiThread(runnable)",
            "[android] new android.app.AlertDialog$Builder(com.unity3d.player.UnityPlayer.currentActivity)",
            builder + "setTitle(\"Title\")", builder + "setMessage(\"Message\")",
            builder + "setPositiveButton(\"OK\", null)", builder + "create()", builder + "show()",
        }, TakeOutput().Split('\n', StringSplitOptions.RemoveEmptyEntries));

        AndroidBridge.ShowSocialSharing("Subject", "Text", "/data/shot.png");
        string intent = "[android] android.content.Intent.";
        Assert.Equal(new[]
        {
            "[android] new android.content.Intent()",
            intent + "setAction(\"android.content.Intent.ACTION_SEND\")",
            intent + "putExtra(\"android.content.Intent.EXTRA_SUBJECT\", \"Subject\")",
            intent + "putExtra(\"android.content.Intent.EXTRA_TEXT\", \"Text\")",
            "[android] android.net.Uri.parse(\"file:///data/shot.png\")",
            intent + "putExtra(\"android.content.Intent.EXTRA_STREAM\", android.net.Uri.parse())",
            intent + "setType(\"image/png\")",
            intent + "createChooser(android.content.Intent, \"Subject\")",
            "[android] com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent.createChooser())",
        }, TakeOutput().Split('\n', StringSplitOptions.RemoveEmptyEntries));
    }

    // ---- the rules these screens rest on ----

    [Fact]
    public void StarterPackCountdownReadsItsStoredEndTimeInAnyRegionAndHidesAtZero()
    {
        // The end time is stored in the invariant format 330 minutes ahead. It shows as 5h 29m
        // because a little time passes before it is read.
        PrefsTutorialDone(("GameCount", 1), ("starterPackCloseCounter", 1), ("starterPackEndTime", DateTime.UtcNow.AddMinutes(330).ToString(CultureInfo.InvariantCulture)));
        Launch();
        Assert.Equal("0d 05h 29m", Text("Canvas/HomePanel/StarterPackButton/TimerText"));
        Assert.True(Active("Canvas/HomePanel/StarterPackButton"));

        Run("quit");
        // An end time already past hides both the button and the panel.
        Prefs(("starterPackEndTime", DateTime.UtcNow.AddSeconds(-1).ToString(CultureInfo.InvariantCulture)));
        Launch();
        Assert.False(Active("Canvas/HomePanel/StarterPackButton"));
        Assert.False(Active("Canvas/StarterPackPanel"));

        // Set in one region, read in another.
        Run("quit");
        Prefs();
        // Without a stored end time, the launch below writes a new one under the German format.
        PlayerPrefs.DeleteKey("starterPackEndTime");
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // The end time is written under de-DE and read under en-US, and the read must still
            // give 48 hours.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Launch();
            Run("quit");
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Launch();
            Assert.Equal("1d 23h 59m", Text("Canvas/HomePanel/StarterPackButton/TimerText"));
        }
        finally
        {
            // The culture is restored even if an assert fails, so the tests after this one run
            // unchanged.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void EscapeOnHomeClosesOnlyTheNewestPopup()
    {
        // A new day in a new session after a game: the starter pack opens, then the daily bonus.
        Prefs((TipController.KeyTipStatus, 3), ("GameCount", 1));
        // Both popups open, with the daily bonus on top.
        Launch();
        Assert.True(Active("Canvas/StarterPackPanel") && Active("Canvas/DailyBonusPanel"));
        // Escape closes only the top popup, and a second press closes the one below.
        Run("key escape");
        Assert.False(Active("Canvas/DailyBonusPanel"));
        Assert.True(Active("Canvas/StarterPackPanel"));
        Run("key escape");
        Assert.False(Active("Canvas/StarterPackPanel"));
    }

    [Fact]
    public void EscapeInPauseClosesSettingsThenPause()
    {
        PrefsTutorialDone();
        Launch();
        Run("click PlayButton");
        Run("click Canvas/HUD/Header/PauseButton");
        Run("click Canvas/PausePanel/SettingsButton");
        // Escape first closes settings and leaves the pause panel up, with play still stopped. A
        // second press closes pause and play goes on.
        Run("key escape");
        Assert.False(Active("Canvas/SettingsPanel"));
        Assert.True(Active("Canvas/PausePanel"));
        Assert.False(GameManager.Instance.IsPlay());
        Run("key escape");
        Assert.False(Active("Canvas/PausePanel"));
        Assert.True(GameManager.Instance.IsPlay());
    }

    [Fact]
    public void PrefsSurviveRetryHomeAndRestart()
    {
        PrefsTutorialDone(("GameCount", 1));
        Launch();
        // Closing the panel sets the close counter to 1. The video then adds 25 coins, for 125.
        Run("click Canvas/StarterPackPanel/CloseButton");
        Run("click Canvas/HomePanel/CoinRVButton");
        Run("click PlayButton");
        Run("click Canvas/HUD/Header/PauseButton");
        // The coins must survive the replay's scene reload.
        Run("click Canvas/PausePanel/ReplayButton");
        Assert.Equal("125", Text("Canvas/HUD/Header/CoinButton/CoinText"));
        Run("click Canvas/HUD/Header/PauseButton");
        Run("click Canvas/PausePanel/SettingsButton");
        Run("click Canvas/SettingsPanel/MusicToggle");
        Assert.True(Music.mute);
        Run("click Canvas/SettingsPanel/CloseButton");
        Run("click Canvas/PausePanel/HomeButton");
        // Going home from pause does not bring the starter pack back.
        Assert.False(Active("Canvas/StarterPackPanel"));
        Assert.Equal("125", Text("Canvas/HomePanel/CoinButton/CoinText"));
        Assert.True(Music.mute);
        Run("click Canvas/HomePanel/SettingsButton");
        Run("click Canvas/SettingsPanel/MusicToggle");
        Assert.False(Music.mute);
        // The sound is turned off here and must still be off after the restart below.
        Run("click Canvas/SettingsPanel/SoundToggle");

        Run("quit");
        Launch();
        // After a real restart the starter pack opens again, and the coins, music and sound
        // settings all come back from the prefs.
        Assert.True(Active("Canvas/StarterPackPanel"));
        Assert.Equal("125", Text("Canvas/HomePanel/CoinButton/CoinText"));
        Assert.False(Music.mute);
        Assert.Equal(0, AudioListener.volume);
    }
}
