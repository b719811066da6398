// Game over, revive, retry and the power-ups (trash, hammer, undo, surprise box), each played
// through the player's commands on a crafted stored board.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PowerUpTests : GameTest
{
    /// <summary>
    /// Every tap and drag here starts at this world point, the group's spawn spot, written as the
    /// "x y" pair the command strings take.
    /// </summary>
    const string Rotator = "1.93 -1.59";

    /// <summary>
    /// Every cell filled with 1-3 (row % 3 + 1: no two equal neighbours) but for column 3's three
    /// lowest cells (rows 0, 2, 4), unless numberAt gives another board.
    /// </summary>
    void LaunchStored(string group, System.Func<int, int, int> numberAt = null, params (string, object)[] prefs)
    {
        // With no board given, column 3 is emptied up to row 4, which leaves the three cells the
        // summary names. Every other cell gets r % 3 + 1, so row 15 gives 1, row 14 gives 3 and
        // row 13 gives 2.
        numberAt ??= (c, r) => c == 3 && r <= 4 ? 0 : r % 3 + 1;
        // The board and group keys are added after the caller's prefs, so every launch through
        // here restores a mission rather than opening the home screen.
        PrefsTutorialDone(prefs.Concat(new (string, object)[]
        {
            (HexGridManager.PrefsHexGridString, Board(numberAt)),
            (HexGridManager.PrefsHexGroupString, group),
        }).ToArray());
        // Seed 7 fixes the random draws, so new groups and prizes come out the same on each run.
        Launch(7);
        // A stored board opens the welcome-back panel first, and resuming loads the board and the
        // stored group.
        Run("click WelcomeBackPanel/ResumeButton");
    }

    /// <summary>Turns the line group upright (two taps) and drops it into column 3's gap.</summary>
    void DropUprightInColumn3()
    {
        // Each tap turns the group 60 degrees clockwise, so two taps make 120, the upright line
        // that fits column 3's gap.
        Run("tap " + Rotator);
        Run("tap " + Rotator);
        // The x of 1.93 is column 3, since DropAt in the play tests puts column 3 at 3 × 0.64173 ≈
        // 1.925.
        Run("drag " + Rotator + " 1.93 0.5");
        // Three seconds let the drop, its merges and the next spawn settle before anything is
        // asserted.
        Run("wait 3");
    }

    /// <summary>7,7,7 merges (21 points) and leaves two free cells, where no group fits.</summary>
    void ReachGameOver(params (string, object)[] prefs)
    {
        // The only merge is the three 7s, 7 × 3 = 21 points, and the tests below compare the best
        // score against that 21.
        LaunchStored("7,7,7", null, prefs);
        DropUprightInColumn3();
        Assert.True(Active("Canvas/GameOverPanel"));
    }

    /// <summary>
    /// Counts the filled cells from fromRow to toRow, both included, over all 7 columns. For
    /// example (6, 15) covers 10 rows.
    /// </summary>
    static int Tiles(int fromRow = 0, int toRow = 15) =>
        Enumerable.Range(0, 7).Sum(c => Enumerable.Range(fromRow, toRow - fromRow + 1).Count(r => Grid.hexGrid[c, r] != null));

    /// <summary>
    /// Prints the live grid in the same Board format as the stored one, so two boards compare as
    /// strings.
    /// </summary>
    static string Cells() => Board((c, r) => Grid.hexGrid[c, r] == null ? 0 : Grid.hexGrid[c, r].GetComponent<Hex>().HexNumber);

    /// <summary>
    /// Reads the numbers in the order of the hexs children, the same order the group string was
    /// given in.
    /// </summary>
    static int[] Numbers(GameObject group) =>
        group.GetComponent<HexGroup>().hexs.transform.Cast<Transform>().Select(t => t.GetComponent<Hex>().HexNumber).ToArray();

    static string Text(string path) => Find<Text>(path).text;

    /// <summary>
    /// Reads the private countdown by reflection. If the field is renamed, GetField returns null
    /// and this throws instead of reading a value.
    /// </summary>
    static int ReviveSecondsLeft() => (int)typeof(GameOverManager).GetField("reviveSecondsLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .GetValue(Find<GameOverManager>("Canvas/GameOverPanel"));

    [Fact]
    public void GameOverKeepsAndReportsTheBestScoreAndOpensTheStarterPackFirstTime()
    {
        // A stored best of 10 is below 21, so this game over sets a new best and reports it.
        ReachGameOver(("best_score", 10));

        string output = TakeOutput();
        Assert.Equal(21, PlayerPrefs.GetInt(ScoreManager.PrefsBestScore));
        Assert.Equal("Best Score 21", Text("Canvas/GameOverPanel/BestScoreText"));
        Assert.Contains("[services] score 21 reported", output);
        Assert.Contains("[analytics] missionFailed failType=revive", output);
        // "GameOverRevive" is the state that still offers a revive. After one revive has been
        // used, the same panel plays "GameOver" instead.
        Assert.Equal("GameOverRevive", Find<Animator>("Canvas/GameOverPanel").state);
        Assert.True(Active("Canvas/StarterPackPanel"));
        // Once the mission ends, the stored board is gone, so a relaunch has nothing to resume.
        Assert.False(PlayerPrefs.HasKey(HexGridManager.PrefsHexGridString));
    }

    [Fact]
    public void GameOverThatOnlyTiesTheBestKeepsItUnreported()
    {
        // A best equal to 21 is only a tie. GameCount 3 is past the first game, so no starter pack
        // is expected.
        ReachGameOver(("best_score", 21), ("GameCount", 3));

        string output = TakeOutput();
        Assert.Equal(21, PlayerPrefs.GetInt(ScoreManager.PrefsBestScore));
        Assert.Equal("Best Score 21", Text("Canvas/GameOverPanel/BestScoreText"));
        Assert.DoesNotContain("reported to leaderboard", output);
        Assert.DoesNotContain("levelUp", output);
        Assert.False(Active("Canvas/StarterPackPanel"));
    }

    [Fact]
    public void ReviveWithAVideoClearsTheLowRowsAndPlayGoesOnButOnlyOnce()
    {
        // One stored undo lets the later undo run without a video.
        ReachGameOver(("undo", 1));
        int secondsLeft = ReviveSecondsLeft();
        // Clears the output so that the asserts after the click see only what the revive wrote.
        TakeOutput();

        Run("click GameOverPanel/ReviveButton");
        Run("wait 3");

        Assert.Contains("[ads] rewarded video shown", TakeOutput());
        Assert.False(Active("Canvas/GameOverPanel"));
        Assert.True(GameManager.Instance.IsPlay());
        // The revive empties rows 0 to 5. Each column uses every other row, so rows 6 to 15 hold 5
        // cells per column, and 7 × 5 = 35 tiles stay.
        Assert.Equal(0, Tiles(0, 5));
        Assert.Equal(35, Tiles(6, 15));
        // Spawnable is false while a group is already waiting, and the next line shows one is
        // waiting.
        Assert.False(Grid.Spawnable);
        Assert.NotNull(Grid.nextHexGroup);

        // The undo brings back the board before the fatal drop; the same drop ends the mission again.
        Run("click UndoButton");
        // This is the same fatal drop as before, now made after the one revive has been used.
        DropUprightInColumn3();
        Assert.True(Active("Canvas/GameOverPanel"));
        Assert.Equal("GameOver", Find<Animator>("Canvas/GameOverPanel").state);
        // The revive countdown starts again from five, so as long after as before it shows as much.
        Assert.Equal(secondsLeft, ReviveSecondsLeft());
        Assert.Contains("[analytics] missionFailed failType=noRevive", TakeOutput());
    }

    [Fact]
    public void ReviveOfflineWarnsAndKeepsTheGameOver()
    {
        ReachGameOver();
        int tiles = Tiles();
        TakeOutput();

        // With the network off, the revive shows the warning instead of an ad, and the board and
        // the game-over state stay as they were.
        Run("net off");
        Run("click GameOverPanel/ReviveButton");
        Assert.True(Active("Canvas/WarningPanel"));
        Assert.True(Active("Canvas/GameOverPanel"));
        Assert.DoesNotContain("[ads]", TakeOutput());
        Assert.Equal(tiles, Tiles());
        Assert.False(GameManager.Instance.IsPlay());
    }

    [Fact]
    public void TapToContinueShowsRetryAndRetryStartsANewMissionAtOnce()
    {
        // GameCount starts at 1, and the retry below raises it to 2.
        ReachGameOver(("GameCount", 1));

        // Tap to continue swaps the revive offer for the retry button.
        Run("click GameOverPanel/TapToContinueButton");
        Assert.True(Active("Canvas/GameOverPanel/RetryButton"));
        Assert.False(Active("Canvas/GameOverPanel/ReviveButton"));
        Assert.False(Active("Canvas/GameOverPanel/TapToContinueButton"));

        // Retry goes straight to a new mission with an empty grid and a fresh group. It shows no
        // home screen and no welcome back.
        Run("click GameOverPanel/RetryButton");
        Assert.Equal(2, DontDestroyOnloadObject.GameCount);
        Assert.True(Active("Canvas/HUD"));
        Assert.False(Active("Canvas/HomePanel"));
        Assert.False(Active("Canvas/GameOverPanel"));
        Assert.False(Active("Canvas/WelcomeBackPanel"));
        Assert.True(Grid.IsHexGridEmpty());
        Assert.False(Grid.Spawnable);
        Assert.NotNull(Grid.nextHexGroup);
        Assert.True(GameManager.Instance.IsPlay());
    }

    [Fact]
    public void TrashGivesANewGroupFor20CoinsAndWithTooFewOpensTheShop()
    {
        // With 30 coins one trash (20) is affordable. The 10 left are too few for a second.
        LaunchStored("4,5,6", null, ("coin", 30));
        GameObject before = Grid.nextHexGroup;

        Run("click TrashButton");
        Run("wait 1");
        Assert.Equal(10, PlayerPrefs.GetInt(CoinManager.CoinKey));
        // Unity's == treats a destroyed object as null, so this passes only if the old group was
        // destroyed.
        Assert.True(before == null);
        GameObject after = Grid.nextHexGroup;
        // The new group must be waiting and draggable. An enabled control with Spawnable false
        // means it is not queued to spawn again.
        Assert.True(after != null && !Grid.Spawnable && after.GetComponent<HexGroupControl>().enabled);
        Assert.True(Vector2.Distance(after.transform.position, Grid.rotator.transform.position) < 0.01f);
        Assert.Contains("powerUpUsed powerUpName=ReplacePowerUp", TakeOutput());

        // With 10 coins the trash opens the shop and spends nothing, and the waiting group is
        // kept.
        Run("click TrashButton");
        Assert.True(Active("Canvas/ShopPanel"));
        Assert.Equal(10, PlayerPrefs.GetInt(CoinManager.CoinKey));
        Assert.True(Grid.nextHexGroup == after);
    }

    [Fact]
    public void TrashTappedTwiceTakesOneGroupAndItsConnectorsGoWithIt()
    {
        // 5,5,5: tile 0 is linked to tiles 1 and 2.
        LaunchStored("5,5,5", HalfBoard, ("coin", 60));
        // Clears the launch output so that the match count below sees only the trash clicks.
        TakeOutput();
        // The two clicks are one engine step apart, too close for a second use: 60 coins drop only
        // to 40, and one use is logged.
        GamePlayer.Click("TrashButton");
        EngineHost.Step();
        GamePlayer.Click("TrashButton");
        Run("wait 1");
        Assert.Equal(40, PlayerPrefs.GetInt(CoinManager.CoinKey));
        // Exactly one "powerUpUsed" line means the second click neither charged nor logged a use.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(TakeOutput(), "powerUpUsed"));

        // The hammer looks through the connectors for the tile's own.
        int tiles = Tiles();
        Run("click HammerButton");
        // This spot is a tile in column 0 of the half board. The hammer costs 40, which takes the
        // coins from 40 to 0.
        Run("tap 0 5.5575");
        Run("wait 1");
        Assert.Equal(tiles - 1, Tiles());
        Assert.Equal(0, PlayerPrefs.GetInt(CoinManager.CoinKey));
    }

    [Fact]
    public void HammerRemovesTheTappedTileFor40CoinsAndWithTooFewOpensTheShop()
    {
        // 50 coins pay for one hammer (40). The 10 left cannot pay for another.
        LaunchStored("4,5,6", null, ("coin", 50));
        int tiles = Tiles();

        // A tap beside the board puts the hammer away for nothing.
        Run("click HammerButton");
        // A tap off the board puts the hammer away at no cost, so the coins stay at 50.
        Run("tap 5 -1");
        Assert.Equal(50, PlayerPrefs.GetInt(CoinManager.CoinKey));

        Run("click HammerButton");
        // This tap lands on cell (0, 1), which the next assert shows is emptied.
        Run("tap 0 0.3705");
        Run("wait 1");
        Assert.True(Grid.hexGrid[0, 1] == null);
        Assert.Equal(tiles - 1, Tiles());
        Assert.Equal(10, PlayerPrefs.GetInt(CoinManager.CoinKey));
        Assert.Contains("powerUpUsed powerUpName=HammerPowerUp", TakeOutput());

        // With 10 coins the hammer button opens the shop instead.
        Run("click HammerButton");
        Assert.True(Active("Canvas/ShopPanel"));
    }

    /// <summary>Rows 10 to 15 filled, the rest empty.</summary>
    static int HalfBoard(int c, int r) => r >= 10 ? r % 3 + 1 : 0;

    [Fact]
    public void UndoTakesBackTheLastDropWithAnUndoOrElseWithAVideo()
    {
        // One stored undo covers the first pass. The second pass has none left, so it needs a
        // video.
        LaunchStored("4,5,6", HalfBoard, ("undo", 1));
        string board = Cells();
        int tiles = Tiles();

        foreach (string source in new[] { "stored undo", "video" })
        {
            // The drop goes into column 3 of the half board. The three tiles stay unmerged, which
            // the +3 count checks.
            Run("drag " + Rotator + " 1.93 0.5");
            Run("wait 2");
            Assert.Equal(tiles + 3, Tiles());
            TakeOutput();

            Run("click UndoButton");
            Run("wait 1");
            // The undo restores the board exactly as stored and returns the 4, 5, 6 group to the
            // rotator.
            Assert.Equal(board, Cells());
            Assert.Equal(new[] { 4, 5, 6 }, Numbers(Grid.nextHexGroup));
            // The count is 0 after both passes: the first spends the stored undo, and the video
            // undo adds none.
            Assert.Equal(0, UndoController.UndoQty());
            Assert.Equal(source == "video", TakeOutput().Contains("[ads] rewarded video shown"));
        }
    }

    [Fact]
    public void UndoOnAResumedMissionBeforeAnyDropKeepsTheBoardAndGroup()
    {
        LaunchStored("4,5,6", HalfBoard, ("undo", 1));
        string board = Cells();

        // With no drop yet, the undo keeps board and group as they were, yet the stored undo is
        // still spent, going from 1 to 0.
        Run("click UndoButton");
        Assert.Equal(board, Cells());
        Assert.Equal(new[] { 4, 5, 6 }, Numbers(Grid.nextHexGroup));
        Assert.Equal(0, UndoController.UndoQty());
    }

    /// <summary>All 9s: the group 9,9,9 dropped in column 3 merges the whole board, over 500 points.</summary>
    void Reach500Points()
    {
        // Every cell is 9 except column 3's gap, so the dropped 9s set off merges across the
        // board. It also stores 50 coins and 2 undos for the prize checks.
        LaunchStored("9,9,9", (c, r) => c == 3 && r <= 4 ? 0 : 9, ("coin", 50), ("undo", 2));
        DropUprightInColumn3();
        // The extra wait covers the chain of bombs and merges, which takes longer than the single
        // drop's own wait.
        Run("wait 3");
        Assert.True(GameManager.Instance.ScoreMngr.Score >= 500);
    }

    [Fact]
    public void SurpriseBoxAfter500PointsGivesCoinsOrUndosForAVideo()
    {
        Reach500Points();
        // These values are taken before opening the box, so the prize is measured as a difference.
        int coins = PlayerPrefs.GetInt(CoinManager.CoinKey), undos = UndoController.UndoQty();
        TakeOutput();

        Run("click SurpriseBoxButton");
        Assert.True(Active("Canvas/SurpriseBoxPanel"));
        // An open surprise box stops play until the prize is taken.
        Assert.False(GameManager.Instance.IsPlay());
        Run("click SurpriseBoxPanel/WinAPrizePanel/VideoButton");
        Assert.Contains("[ads] rewarded video shown", TakeOutput());
        Assert.True(Active("Canvas/SurpriseBoxPanel/PrizePanel"));
        // Comparing the two bools with != requires exactly one card, coin or undo, to be shown.
        Assert.True(Find<SurpriseBoxPanel>("Canvas/SurpriseBoxPanel").cardCoin.activeSelf
            != Find<SurpriseBoxPanel>("Canvas/SurpriseBoxPanel").cardUndo.activeSelf);
        int coinPrize = PlayerPrefs.GetInt(CoinManager.CoinKey) - coins, undoPrize = UndoController.UndoQty() - undos;
        // The prize must land in exactly one place: coins rise and undos don't, or the other way
        // round.
        Assert.True(coinPrize > 0 && undoPrize == 0 || coinPrize == 0 && undoPrize > 0);

        Run("click SurpriseBoxPanel/PrizePanel/GetButton");
        Run("wait 1");
        Assert.False(Active("Canvas/SurpriseBoxPanel"));
        Assert.True(GameManager.Instance.IsPlay());
        // The HUD coin text must match the stored coins after the prize is added.
        Assert.Equal(PlayerPrefs.GetInt(CoinManager.CoinKey).ToString(), Text("Canvas/HUD/Header/CoinButton/CoinText"));
    }

    [Fact]
    public void SurpriseBoxFillStaysFullUntilOpenedThenCountsFromTheOpeningScore()
    {
        Reach500Points();
        SurpriseBoxController box = Find<SurpriseBoxController>("Canvas/HUD/Header/SurpriseBoxButton");
        int score = GameManager.Instance.ScoreMngr.Score;
        // A full fill reads 100, and the mask sits at 0 when full.
        Assert.Equal(100f, box.GetFillPercent(score));
        Assert.Equal(0f, box.mask.anchoredPosition.y);

        // Closed without the video: still full and can be opened again.
        Run("click SurpriseBoxButton");
        Run("click SurpriseBoxPanel/WinAPrizePanel/CloseButton");
        // Closing without the video takes no prize and keeps the box full, so it can open again.
        Assert.Equal(100f, box.GetFillPercent(score));
        Run("click SurpriseBoxButton");
        Assert.True(Active("Canvas/SurpriseBoxPanel"));

        Run("click SurpriseBoxPanel/WinAPrizePanel/VideoButton");
        Run("click SurpriseBoxPanel/PrizePanel/GetButton");
        Assert.Equal(0f, box.GetFillPercent(score));
        // After opening, the fill counts from the opening score: 250 points later it reads 50.
        Assert.Equal(50f, box.GetFillPercent(score + 250));
        // The empty fill is set by these two positions, with the mask at -140 and the active image
        // at 140.
        Assert.Equal(-140f, box.mask.anchoredPosition.y);
        Assert.Equal(140f, box.surpriseBoxActive.anchoredPosition.y);
        Run("click SurpriseBoxButton");
        // With the fill not full, the button does not open the panel.
        Assert.False(Active("Canvas/SurpriseBoxPanel"));
    }
}
