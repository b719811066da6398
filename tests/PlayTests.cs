// The player's jobs, each played through the commands on the scene the player builds, then the
// rules they rest on, on crafted boards restored from stored prefs.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    const string Rotator = "1.93 -1.59";

    static string Today(int days = 0) => DateTime.UtcNow.AddDays(days).ToString("M/dd/yyyy", CultureInfo.InvariantCulture);

    /// <summary>A stored board holding these tiles (column, row, number), its next group, 100 coins and an undo.</summary>
    void Resume(string group, params (int c, int r, int n)[] tiles)
    {
        PrefsTutorialDone(("coin", 100), (UndoController.UndoKey, 1), (HexGridManager.PrefsHexGroupString, group),
            (HexGridManager.PrefsHexGridString, Board((c, r) => tiles.Where(t => t.c == c && t.r == r).Select(t => t.n).FirstOrDefault())));
        Launch();
        Run("click WelcomeBackPanel/ResumeButton");
    }

    static string DropAt(int column) => FormattableString.Invariant($"drag {Rotator} {column * 0.64173f:F3} 0.5");

    /// <summary>Runs the commands, then waits; returns every screen seen on the way.</summary>
    string Play(int waitSeconds, params string[] commands)
    {
        string seen = "";
        foreach (string command in commands.Concat(Enumerable.Repeat("wait 0", waitSeconds)))
        {
            Run(command);
            seen += GamePlayer.Screen();
        }
        return seen;
    }

    static int At(int c, int r) => Grid.hexGrid[c, r] == null ? 0 : Grid.hexGrid[c, r].GetComponent<Hex>().HexNumber;

    static int Tiles => Enumerable.Range(0, 7).Sum(c => Enumerable.Range(0, 16).Count(r => At(c, r) != 0));

    static bool AtRotator(Transform t) => Vector2.Distance(t.position, new Vector2(1.925f, -1.59f)) < 0.01f;

    static int Score => GameManager.Instance.ScoreMngr.Score;

    static string Text(string path) => Find<Text>(path).text;

    // ---- the jobs ----

    [Fact]
    public void LaunchShowsTheHomeScreenWithTheDailyBonus()
    {
        Launch();
        Assert.True(Active("Canvas/HomePanel"));
        Assert.Equal("Best score: 0", Text("Canvas/HomePanel/BestScoreText"));
        Assert.Equal("100", Text("Canvas/HomePanel/CoinButton/CoinText"));
        Assert.True(Active("Canvas/DailyBonusPanel"));
        Assert.False(Active("Canvas/HUD"));
    }

    [Theory]
    [InlineData(1, "CollectButton", 150, 0)] // this seed draws BonusIndex 0: 50 coins
    [InlineData(3, "DoubleButton", 100, 4)]  // this seed draws BonusIndex 1: 2 undos, doubled
    public void DailyBonusIsCollectedOrDoubled(int seed, string button, int coins, int undos)
    {
        Launch(seed);
        Run("click Canvas/DailyBonusPanel/" + button);
        Assert.False(Active("Canvas/DailyBonusPanel"));
        Assert.Equal(coins.ToString(), Text("Canvas/HomePanel/CoinButton/CoinText"));
        Assert.Equal(undos, UndoController.UndoQty());
        Assert.Equal(button == "DoubleButton", TakeOutput().Contains("[ads] rewarded video shown"));
    }

    [Fact]
    public void TutorialTeachesTheDragThenTheTapAndEndsAfterTheMerges()
    {
        Prefs(("lastDailyBonusDate", Today()));
        Launch();
        Run("click Canvas/HomePanel/PlayButton");
        Assert.True(Active("Canvas/HUD/Tutorial/Thumb"));
        Run($"drag {Rotator} 1.93 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt(TipController.KeyTipStatus));
        Run("wait 1");
        Run($"tap {Rotator}");
        Assert.Equal(2, PlayerPrefs.GetInt(TipController.KeyTipStatus));
        Play(3, DropAt(4));
        Play(3, DropAt(0));
        Play(3, DropAt(3));
        Assert.True(Active("Canvas/HUD/Tutorial"));
        Play(3, DropAt(2));
        Assert.Equal(3, PlayerPrefs.GetInt(TipController.KeyTipStatus));
        Assert.False(Active("Canvas/HUD/Tutorial"));
    }

    [Fact]
    public void DroppedTilesStackUpInTheirColumnsAndADropOffTheBoardGoesBack()
    {
        Resume("1,2,3", (2, 15, 6), (3, 14, 5), (4, 15, 4));
        Run($"drag {Rotator} 3.5 -2.5");
        Assert.True(AtRotator(Grid.nextHexGroup.transform));
        Assert.Equal(3, Tiles);

        Play(1, DropAt(3));
        Assert.Equal((1, 2, 3), (At(3, 12), At(4, 13), At(2, 13)));
        Assert.Equal((6, 5, 4), (At(2, 15), At(3, 14), At(4, 15)));
        Assert.Equal(0, Score);
    }

    [Fact]
    public void AGroupHeldAboveTheTopOfTheBoardGoesBack()
    {
        // Turned once, the line's upper tile snaps past row 15 when the group is held as high as it goes.
        Resume("1,2,3");
        Run($"tap {Rotator}");
        Run($"drag {Rotator} 1.58 9");
        Assert.True(AtRotator(Grid.nextHexGroup.transform));
        Assert.Equal(0, Tiles);
    }

    [Fact]
    public void ADroppedGroupLeavesAllItsConnectorsBehindAsItRises()
    {
        // 5,5,5,6: tile 0 is linked to tiles 1 and 2; the group's children are its hexs, shadows and connectors.
        Resume("5,5,5,6");
        GameObject group = Grid.nextHexGroup;
        Assert.Equal(4, group.transform.childCount);
        GamePlayer.Drag(new Vector2(1.93f, -1.59f), new Vector2(1.93f, 0.5f));
        EngineHost.Step(12);
        Assert.Equal(2, group.transform.childCount);
    }

    [Fact]
    public void TappingTheGroupTurnsIt60DegreesClockwise()
    {
        PrefsTutorialDone();
        Launch();
        Run("click Canvas/HomePanel/PlayButton");
        Transform group = Grid.nextHexGroup.transform;
        Vector2[] before = group.GetChild(0).Cast<Transform>().Select(t => (Vector2)(t.position - group.position)).ToArray();
        Run($"tap {Rotator}");
        Vector2[] after = group.GetChild(0).Cast<Transform>().Select(t => (Vector2)(t.position - group.position)).ToArray();
        for (int i = 0; i < before.Length; i++)
        {
            Vector2 turned = Quaternion.Euler(0, 0, -60) * (Vector3)before[i];
            Assert.True(Vector2.Distance(turned, after[i]) < 0.01f, $"tile {i}: {after[i]} is not {turned}");
        }
        Assert.True(AtRotator(group));
    }

    [Fact]
    public void ThreeEqualTilesMergeIntoOneHigherWithScoreCoinsAndACombo()
    {
        // A chain: the dropped 5 makes 5,5,5 -> 6, then 6,6,6 -> 7, 7,7,7 -> 8, and four 8s -> 9.
        Resume("1,5,2", (0, 15, 8), (1, 14, 8), (2, 15, 7), (3, 14, 7), (3, 12, 8), (4, 15, 6), (5, 14, 6), (5, 12, 5), (6, 15, 5));
        string seen = Play(6, DropAt(5));
        Assert.Equal(9, At(0, 15));
        Assert.Equal((2, 1, 3), (At(4, 15), At(5, 14), Tiles));
        Assert.True(Score >= 5 * 3 + 6 * 3 + 7 * 3 + 8 * 4, "score " + Score);
        Assert.Contains("COMBO", seen);
        Assert.Equal("101", Text("Canvas/HUD/Header/CoinButton/CoinText"));
    }

    [Fact]
    public void ATilePastNineBecomesABombThatClearsAroundIt()
    {
        // 9,9 and a dropped 9 make a bomb at (0,15); it clears rows 13 to 15; what lies below rises.
        Resume("9,1,2", (0, 15, 9), (1, 14, 9), (3, 14, 3), (4, 15, 4), (6, 13, 5), (1, 12, 6), (3, 12, 7));
        string seen = Play(4, DropAt(2));
        Assert.Contains("\n15 B ", seen);
        Assert.Equal((2, 7, 1, 3), (At(1, 14), At(3, 14), At(3, 12), Tiles));
        Assert.True(Score > 9 * 3, "score " + Score);
    }

    // ---- the rules ----

    /// <summary>A full board but for the lowest free cells of each column; no tiles of one number touch.</summary>
    static (int c, int r, int n)[] FreeBelow(params int[] free) =>
        Enumerable.Range(0, 7).SelectMany(c => Enumerable.Range(0, 8 - free[c]).Select(i => (c, 15 - c % 2 - 2 * i, 6 + (15 - c % 2 - 2 * i) % 3))).ToArray();

    [Fact]
    public void AGroupIsOfferedWhereverItFitsAndTheGameEndsWhenNoneFits()
    {
        // After the first drop only column 6 has room, for the upright line of three.
        Resume("1,2,3", FreeBelow(1, 1, 2, 2, 2, 1, 3));
        Play(1, DropAt(3));
        Assert.Equal("HexGroup3(Clone)", Grid.nextHexGroup.name);
        Assert.False(Active("Canvas/GameOverPanel"));

        Play(1, $"tap {Rotator}", $"tap {Rotator}", DropAt(6));
        Assert.Equal(7 * 8 - 6, Tiles);
        Assert.True(Active("Canvas/GameOverPanel"));
        Assert.Contains("[analytics] missionFailed", TakeOutput());
    }

    [Fact]
    public void ACoinIsEarnedForEveryHundredPoints()
    {
        // Five 7s -> 8, four 8s -> 9 (past 100 points), three 9s -> a bomb on row 15 (past 200).
        Resume("7,1,2", (0, 15, 8), (1, 14, 8), (2, 15, 7), (2, 13, 7), (3, 14, 7), (3, 12, 8), (5, 14, 7), (0, 13, 9), (1, 12, 9));
        Play(5, DropAt(4));
        Assert.InRange(Score, 200, 299);
        Assert.Equal(102, PlayerPrefs.GetInt(CoinManager.CoinKey));
    }

    [Fact]
    public void EachDropCountsItsCombosAfreshAfterTheReset()
    {
        // 2,2,2 -> 3, 3,3,3 -> 4, then 4,4,4 -> 5: after the reset that ends each drop, the chain's
        // third merge shows "1 COMBO", worth 10. An undo brings back the board and the group, and
        // the same drop counts from the start again.
        Resume("2,1,4", (0, 15, 3), (1, 14, 3), (2, 15, 2), (3, 14, 2), (0, 13, 4), (1, 12, 4));
        for (int drop = 1; drop <= 2; drop++)
        {
            if (drop == 2)
            {
                Run("click Canvas/HUD/Footer/UndoButton");
            }
            string seen = Play(3, DropAt(4));
            Assert.Equal((5, 4, 1), (At(0, 15), At(3, 14), At(5, 14)));
            Assert.Contains(": 1 COMBO", seen);
            Assert.DoesNotContain("2 COMBO", seen);
            Assert.Equal(drop * (2 * 3 + 3 * 3 + 4 * 3 + 10), Score);
        }
    }

    [Theory]
    [InlineData(-1, true)]
    [InlineData(0, false)]
    public void TheDailyBonusComesOnceADay(int lastBonusDay, bool shown)
    {
        Prefs(("lastDailyBonusDate", Today(lastBonusDay)));
        Launch();
        Assert.Equal(shown, Active("Canvas/DailyBonusPanel"));
        Assert.Equal(Today(), PlayerPrefs.GetString("lastDailyBonusDate"));
    }
}
