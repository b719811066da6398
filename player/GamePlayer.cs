// The start, part two: launches the scene, runs frames, turns typed commands into the engine's
// input and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Launch must run first, so that EngineHost, the scene and Camera.main exist. After that, Execute
/// turns each command line into engine input and advances time, and Screen reads the live scene
/// back as text. The class keeps no state of its own; everything it touches lives in the engine and
/// the scene.
/// </summary>
public static class GamePlayer
{
    public const string Commands =
        "tap X Y | drag X1 Y1 X2 Y2 | click PATH | key escape | wait SECONDS | pause | resume | net off | net on | quit";

    /// <summary>A new run of the app: loads the scene and runs its first second of frames.</summary>
    public static void Launch(string dataPath, int? seed = null, int width = 1080, int height = 1920)
    {
        EngineHost.Start(dataPath, width, height);
        // The seed is applied after the host starts and before the scene is registered and loaded,
        // so any random numbers drawn while the scene starts up follow it.
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }
        EngineHost.RegisterScene(SceneBuilder.SceneName, SceneBuilder.Build);
        EngineHost.LoadScene(SceneBuilder.SceneName);
        // One second of frames lets the scene's start-up code run before the first Screen is read.
        EngineHost.RunSeconds(1);
    }

    /// <summary>Runs one command, then one second of frames; returns an error, or null.</summary>
    public static string Execute(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless: "tap  1  2" still gives three
        // words. It also means a click path cannot contain a space.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error = words.Length == 0 ? "empty command" : Run(words);
        // Frames run only after a command that succeeded and was not quit. An empty line gets its
        // error without reaching Run, and the short-circuit keeps words[0] from being read when
        // there are no words.
        if (error == null && words[0] != "quit")
        {
            EngineHost.RunSeconds(1);
        }
        return error;
    }

    static string Run(string[] words)
    {
        // Each word after the first is parsed with the invariant culture, and any that fails
        // becomes NaN. So "tap 1.5 2" gives [1.5, 2], while "tap 1,5 2" gives [NaN, 2] and numeric
        // is false.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        bool numeric = numbers.All(n => !float.IsNaN(n));
        // A case is taken only when its guard holds; otherwise control leaves the switch. So "tap
        // 1" (one number) and "wait -1" (negative) both end with the unknown-command message.
        switch (words[0])
        {
            case "tap" when numbers.Length == 2 && numeric:
                Tap(new Vector2(numbers[0], numbers[1]));
                return null;
            case "drag" when numbers.Length == 4 && numeric:
                Drag(new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]));
                return null;
            case "click" when words.Length == 2:
                return Click(words[1]) ? null : "no clickable button at " + words[1];
            case "key" when words.Length == 2 && words[1] == "escape":
                EngineHost.PressKey(KeyCode.Escape);
                return null;
            // These frames come on top of the second that Execute runs afterward, so "wait 2"
            // advances three seconds in all.
            case "wait" when numbers.Length == 1 && numeric && numbers[0] >= 0:
                EngineHost.RunSeconds(numbers[0]);
                return null;
            case "pause" when words.Length == 1:
                EngineHost.SendApplicationPause(true);
                return null;
            case "resume" when words.Length == 1:
                EngineHost.SendApplicationPause(false);
                return null;
            case "net" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                EngineHost.SetInternet(words[1] == "on");
                return null;
            case "quit" when words.Length == 1:
                EngineHost.Quit();
                return null;
        }
        return "unknown command: " + string.Join(" ", words) + " (commands: " + Commands + ")";
    }

    static Vector2 ToScreen(Vector2 world) => Camera.main.WorldToScreenPoint(world);

    /// <summary>Press and release at one point of the world.</summary>
    public static void Tap(Vector2 world)
    {
        // Press and release land on separate steps, so the pointer stays down for one whole frame
        // before it lifts.
        EngineHost.SetPointer(ToScreen(world), true);
        EngineHost.Step();
        EngineHost.SetPointer(ToScreen(world), false);
        EngineHost.Step();
    }

    /// <summary>Press at one point, move over ten frames to the other, release there.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        EngineHost.SetPointer(ToScreen(from), true);
        EngineHost.Step();
        // The ten moves go 0.1 through 1.0 of the way, so the last held move already reaches the
        // end point. Counting the press and the release, a drag takes twelve steps.
        for (int i = 1; i <= 10; i++)
        {
            EngineHost.SetPointer(ToScreen(Vector2.Lerp(from, to, i / 10f)), true);
            EngineHost.Step();
        }
        EngineHost.SetPointer(ToScreen(to), false);
        EngineHost.Step();
    }

    /// <summary>Clicks the active, interactable button or toggle at that object path.</summary>
    public static bool Click(string path)
    {
        // GameObject.Find only returns active objects, and a path with slashes is matched against
        // the hierarchy, in the same form PathOf prints.
        GameObject target = GameObject.Find(path);
        Selectable selectable = target == null ? null : target.GetComponent<Selectable>();
        if (selectable == null || !selectable.isActiveAndEnabled || !selectable.interactable)
        {
            return false;
        }
        // Setting isOn raises the toggle's onValueChanged when the value changes, which is how the
        // toggle listeners run. Any other Selectable is cast to Button.
        if (selectable is Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            ((Button)selectable).onClick.Invoke();
        }
        return true;
    }

    static IEnumerable<GameObject> SceneObjects(GameObject go)
    {
        yield return go;
        foreach (Transform child in go.transform)
        {
            foreach (GameObject descendant in SceneObjects(child.gameObject))
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// The path is built from the root down, so a PlayButton under HomePanel under Canvas gives
    /// "Canvas/HomePanel/PlayButton", which Click accepts back.
    /// </summary>
    public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>
    /// The board (top row first; a number per tile, B for a bomb, . for an empty cell), the next
    /// group, the active panels, the active texts and the buttons that can be clicked.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine(FormattableString.Invariant($"==== t={Time.time:F1}s"));
        GameObject gridObject = GameObject.Find("HexGridManager");
        HexGridManager grid = gridObject == null ? null : gridObject.GetComponent<HexGridManager>();
        if (grid != null)
        {
            for (int row = HexGridManager.row - 1; row >= 0; row--)
            {
                var line = new StringBuilder(row.ToString().PadLeft(2) + " ");
                for (int column = 0; column < HexGridManager.column; column++)
                {
                    Transform cell = grid.hexGrid[column, row];
                    // Positions the grid rejects print as two spaces, which keeps the columns
                    // lined up. A valid empty cell prints ".", and each row's trailing spaces are
                    // trimmed.
                    line.Append(!grid.IsHexGridPosCorrect(column, row) ? "  "
                        : cell == null ? ". "
                        : cell.GetComponent<Hex>().IsHexBomb() ? "B " : cell.GetComponent<Hex>().HexNumber + " ");
                }
                screen.AppendLine(line.ToString().TrimEnd());
            }
            GameObject next = grid.nextHexGroup;
            // The next group is listed only while the grid is not Spawnable and the group's
            // control is enabled. Each tile is shown as its number and world position.
            if (next != null && !grid.Spawnable && next.GetComponent<HexGroupControl>().enabled)
            {
                IEnumerable<string> tiles = next.GetComponent<HexGroup>().hexs.transform.Cast<Transform>()
                    .Select(t => t.GetComponent<Hex>().HexNumber + "@" + (Vector2)t.position);
                screen.AppendLine("next: " + next.name + " at " + (Vector2)next.transform.position + ": " + string.Join(" ", tiles));
            }
        }
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            screen.AppendLine("panels: " + string.Join(", ", canvas.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        }
        // Objects are gathered once, keeping only those active in the hierarchy, so both the text
        // list and the button list skip anything under a hidden panel.
        List<GameObject> objects = SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(SceneObjects).Where(go => go.activeInHierarchy).ToList();
        foreach (Text text in objects.Select(go => go.GetComponent<Text>()).Where(t => t != null && t.enabled && t.text != ""))
        {
            screen.AppendLine("  " + PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
        }
        // A selectable is listed only if it is enabled and interactable, the same test Click
        // applies to objects that are also active.
        IEnumerable<string> buttons = objects.Select(go => go.GetComponent<Selectable>())
            .Where(s => s != null && s.enabled && s.interactable).Select(s => PathOf(s.transform));
        screen.AppendLine("buttons: " + string.Join(" ", buttons));
        return screen.ToString();
    }
}
