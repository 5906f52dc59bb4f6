using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: an empty data folder, the engine reset and the menu loaded
/// by the example's start. Tests type the example's commands and read the game's state.
/// </summary>
public abstract class Play {
    protected string Folder;

    protected Play() {
        Install();
        Restart();
    }

    /// <summary>A new, empty data folder; the program is not started.</summary>
    protected void Install() {
        Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Folder);
        LevelDescriptions.path = Path.Combine(Folder, "LevelsInfo.xml");
        LevelDescriptions.Read = null;
        XXML1.path = Path.Combine(Folder, "LevelX.xml");
        Billing.Store.AnswersPaid = false;
        EngineHost.Reset();
    }

    /// <summary>Ends the program and starts it again on the same data.</summary>
    protected static void Restart() {
        EngineHost.Reset();
        Assert.Null(Host.Start("MainMenu"));
    }

    protected static void Do(params string[] commands) {
        foreach (string command in commands) Assert.Null(Host.Execute(command));
    }

    /// <summary>Types the level's shortWay.</summary>
    protected static void Solve(int pack, int level) {
        foreach (char move in LevelDescriptions.GetShortWay(pack, level)) {
            Do(move == 'U' ? "up" : move == 'D' ? "down" : move == 'L' ? "left" : "right");
        }
    }

    protected static string Text(string label) { return Host.Find(label).GetComponent<UILabel>().text; }

    protected static bool Shown(string name) { return Host.Find(name) != null; }

    protected static void Open(int pack, int level) {
        Settings.CurrentLevelPack = pack;
        Settings.CurrentLevel = level;
        Do("load LevelPack" + pack);
    }

    /// <summary>
    /// Saves the editor's level (pack 4, level 100) as the editor does, from pictures of the
    /// floor and of the wall, top row first: . floor, # wall, * mine, E exit, ^ > v &lt; arrow,
    /// C creature, I inverse creature.
    /// </summary>
    protected static void Design(int movescomp, string[] floor, string[] wall = null) {
        int size = floor.Length;
        List<PlayObject> objects = new List<PlayObject>();
        foreach (bool creatures in new[] { true, false }) {
            Place(objects, floor, creatures, (x, y) => new Vector2(x, y));
            if (wall != null) Place(objects, wall, creatures, (x, y) => new Vector2(y + size, x));
        }
        LevelDescriptions.CreateNew();
        LevelDescriptions.AddLevel(size, movescomp);
        LevelDescriptions.AddObjects(4, 100, objects.ToArray());
    }

    static readonly Dictionary<char, string> Prototypes = new Dictionary<char, string> {
        { '#', "wall" }, { '*', "mine" }, { 'E', "escape" }, { '^', "force_up" }, { '>', "force_right" },
        { 'v', "force_down" }, { '<', "force_left" }, { 'C', "cube" }, { 'I', "cube inverse" } };

    static void Place(List<PlayObject> objects, string[] rows, bool creatures, Func<int, int, Vector2> cell) {
        for (int row = 0; row < rows.Length; row++) {
            for (int x = 0; x < rows[row].Length; x++) {
                string prototype;
                if (!Prototypes.TryGetValue(rows[row][x], out prototype) || prototype.StartsWith("cube") != creatures) continue;
                objects.Add(new PlayObject {
                    Id = objects.Count,
                    Pos = cell(x, rows.Length - 1 - row) + new Vector2(0.5f, 0.5f),
                    Tag = prototype.Split('_', ' ')[0],
                    Prototype = prototype
                });
            }
        }
    }

    /// <summary>A board of the view, its rows joined by "/", each cell as tile and creature.</summary>
    protected static string Board(string title) {
        List<string> rows = new List<string>();
        bool inside = false;
        foreach (string line in Host.View().Split('\n')) {
            if (line.StartsWith(title + ":")) inside = true;
            else if (inside && line.StartsWith("  ")) {
                List<string> cells = new List<string>();
                for (int i = 2; i < line.Length; i += 3) cells.Add(line.Substring(i, Math.Min(2, line.Length - i)).Trim());
                rows.Add(string.Join(" ", cells));
            } else if (inside) break;
        }
        return string.Join("/", rows);
    }
}
