// Shared by the tests: each runs the game as the player does (GamePlayer, the scene it builds, the
// engine stand-in's host) in a fresh data folder, with the console captured and any script
// exception failing the test.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "hexmerge-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter originalOut = Console.Out;
    readonly List<string> errors = new List<string>();

    protected GameTest()
    {
        Console.SetOut(output);
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) => errors.Add(type + ": " + condition + "\n" + stackTrace);

    /// <summary>Everything printed so far (analytics, stand-ins), then cleared.</summary>
    protected string TakeOutput()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>Stored before the launch, as a previous run of the app would have left them.</summary>
    protected void Prefs(params (string key, object value)[] prefs)
    {
        EngineHost.Start(DataPath);
        foreach (var (key, value) in prefs)
        {
            if (value is int i)
            {
                PlayerPrefs.SetInt(key, i);
            }
            else
            {
                PlayerPrefs.SetString(key, (string)value);
            }
        }
    }

    /// <summary>The tutorial is done, so play starts with random groups.</summary>
    protected void PrefsTutorialDone(params (string key, object value)[] prefs)
    {
        var all = new List<(string, object)>(prefs) { (TipController.KeyTipStatus, 3), ("lastDailyBonusDate", DateTime.UtcNow.ToString("M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)) };
        Prefs(all.ToArray());
    }

    /// <summary>
    /// A stored board as HexGridManager.StoreHexGrid writes it: rows from 0, columns split by ','.
    /// numberAt(column, row) is asked for the valid cells only (column + row odd); 0 is empty.
    /// </summary>
    protected static string Board(Func<int, int, int> numberAt)
    {
        var rows = new List<string>();
        for (int row = 0; row < HexGridManager.row; row++)
        {
            var cells = new List<string>();
            for (int column = 0; column < HexGridManager.column; column++)
            {
                cells.Add(((column + row) % 2 == 1 ? numberAt(column, row) : 0).ToString());
            }
            rows.Add(string.Join(",", cells));
        }
        return string.Join(";", rows);
    }

    protected void Launch(int seed = 1, int width = 1080, int height = 1920) => GamePlayer.Launch(DataPath, seed, width, height);

    protected void Run(string command) => Assert.Null(GamePlayer.Execute(command));

    protected static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();

    protected static HexGridManager Grid => Find<HexGridManager>("HexGridManager");

    protected static bool Active(string path) => GameObject.Find(path) != null;

    public void Dispose()
    {
        EngineHost.Quit();
        Application.logMessageReceived -= OnLog;
        Console.SetOut(originalOut);
        Directory.Delete(DataPath, true);
        Assert.Empty(errors);
    }
}
