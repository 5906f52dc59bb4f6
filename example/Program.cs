// The start: does the host's (Unity's) part. It builds the menu, then reads commands from standard
// input, one a line; after each it runs the frames until motion has settled and prints the view.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program {
    public static void Main(string[] args) {
        // The first argument names the scene to open, and with none the game stays on MainMenu. A
        // failed load prints its message, but the loop still starts and shows whatever scene is
        // loaded.
        string error = Host.Start(args.Length > 0 ? args[0] : "MainMenu");
        if (error != null) Console.WriteLine(error);
        Console.Write(Host.View());
        string line;
        // Input is read until it ends. Blank lines are skipped here because Execute reads
        // words[0], which a line with no words doesn't have.
        while ((line = Console.ReadLine()) != null) {
            if (line.Trim().Length == 0) continue;
            error = Host.Execute(line);
            // Only a command that succeeds prints a new view; one that fails prints just its
            // message.
            if (error != null) Console.WriteLine(error);
            else Console.Write(Host.View());
        }
        EngineHost.Quit();
    }
}

public static class Host {
    /// <summary>
    /// Keep this in step with the characters Mark returns. Boards prints it once, below every
    /// board.
    /// </summary>
    const string Legend = "(. floor  # wall  * mine  E exit  ^ > v < arrow  C creature  I inverse creature  K connected creature)";

    /// <summary>Builds the menu, where the game starts, and loads the scene asked for from there.</summary>
    public static string Start(string scene) {
        // Register returns at once when the scenes already exist, so calling Start again adds
        // nothing twice.
        Scenes.Register();
        EngineHost.LoadScene("MainMenu");
        EngineHost.Settle();
        // The asked-for scene goes through the same "load" command. An unknown name returns
        // "Unknown scene: X" and leaves MainMenu loaded.
        return scene == "MainMenu" ? null : Execute("load " + scene);
    }

    /// <summary>Runs one command and the frames after it; returns what was wrong with it, or null.</summary>
    public static string Execute(string line) {
        // Splitting with RemoveEmptyEntries makes runs of spaces count as one separator. For
        // example, "drag  A 1 2" gives the four words drag, A, 1 and 2.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // rest is everything after the command word, with its inner spaces kept. For example,
        // "click Pack 1" gives "Pack 1", so a name with spaces reaches Click and Swipe whole.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        // Command words are matched exactly and are case-sensitive.
        switch (words[0]) {
            case "up": return Key(KeyCode.UpArrow);
            case "down": return Key(KeyCode.DownArrow);
            case "left": return Key(KeyCode.LeftArrow);
            case "right": return Key(KeyCode.RightArrow);
            case "escape": return Key(KeyCode.Escape);
            case "space": return Key(KeyCode.Space);
            case "swipe": return Swipe(rest);
            case "click": return Click(rest);
            // Drag takes the split words, not rest, because its last two words are coordinates
            // that must be peeled off the name.
            case "drag": return Drag(words);
            case "wait": {
                float seconds;
                // The invariant culture makes "0.5" parse the same on every system locale. A
                // missing or bad number returns the message without running any frames.
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait needs seconds";
                // Unlike the other commands, wait runs for the given time and does not call Settle
                // afterwards.
                EngineHost.Run(seconds);
                return null;
            }
            case "load":
                if (!EngineHost.HasScene(rest)) return "Unknown scene: " + rest;
                Application.LoadLevel(rest);
                EngineHost.Settle();
                return null;
        }
        return "Unknown command: " + words[0];
    }

    /// <summary>
    /// Every key command succeeds; the press is followed by settling.
    /// </summary>
    static string Key(KeyCode key) {
        EngineHost.PressKey(key);
        EngineHost.Settle();
        return null;
    }

    /// <summary>One touch that begins mid-screen and moves 100 px the next frame.</summary>
    static string Swipe(string direction) {
        // Screen.width / 2 is integer division, so a 1025 x 768 screen starts the touch at (512,
        // 384).
        Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
        Vector2 move;
        switch (direction) {
            // Vector2.up is (0, 1), so an upward swipe moves toward larger screen y.
            case "up": move = Vector2.up; break;
            case "down": move = -Vector2.up; break;
            case "left": move = -Vector2.right; break;
            case "right": move = Vector2.right; break;
            default: return "swipe needs up, down, left or right";
        }
        EngineHost.Touch(start, TouchPhase.Began);
        // Step separates the two touches, so the Began phase and the Moved phase reach scripts on
        // different frames. For example, "swipe right" goes from (512, 384) to (612, 384).
        EngineHost.Step();
        EngineHost.Touch(start + move * 100, TouchPhase.Moved);
        EngineHost.Settle();
        return null;
    }

    /// <summary>A click on a sprite goes to Orthello; any other object needs an enabled collider, as in NGUI.</summary>
    static string Click(string name) {
        // Find sees only objects active in the hierarchy. A button inside an inactive panel, such
        // as Next under a hidden WinPanel, reports "Nothing active is named".
        GameObject go = Find(name);
        if (go == null) return "Nothing active is named " + name;
        // Orthello sprites take the click through OT.Click, and its false result becomes "takes no
        // input". Everything else goes through EngineHost.Click.
        OTObject sprite = go.GetComponent<OTObject>();
        if (sprite != null) {
            if (!OT.Click(sprite)) return name + " takes no input";
        } else if (!EngineHost.Click(go)) {
            return name + " can't be clicked";
        }
        // Frames run only after a click that was accepted.
        EngineHost.Settle();
        return null;
    }

    static string Drag(string[] words) {
        float x, y;
        // The command needs at least four words, "drag NAME X Y", and its last two must parse as
        // invariant floats.
        if (words.Length < 4 || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
            return "drag needs NAME X Y";
        }
        // The name is the words between the command and the coordinates, rejoined with single
        // spaces. For example, "drag Cube A 10 -20" gives name "Cube A", x 10 and y -20.
        string name = string.Join(" ", words, 1, words.Length - 3);
        GameObject go = Find(name);
        // A missing object and an object without OTObject both end in the same message.
        OTObject sprite = go == null ? null : go.GetComponent<OTObject>();
        if (sprite == null) return "No sprite is named " + name;
        if (!OT.Drag(sprite, new Vector2(x, y))) return name + " can't be dragged";
        EngineHost.Settle();
        return null;
    }

    /// <summary>
    /// This is a linear scan in EngineHost.Objects order, so when names repeat, the first active
    /// match wins. activeInHierarchy also requires every parent to be active.
    /// </summary>
    public static GameObject Find(string name) {
        foreach (GameObject go in EngineHost.Objects) {
            if (go.name == name && go.activeInHierarchy) return go;
        }
        return null;
    }

    /// <summary>The scene, its active labels, panels, checkboxes and buttons, and its boards.</summary>
    public static string View() {
        StringBuilder view = new StringBuilder();
        view.AppendLine("== " + EngineHost.SceneName + " ==");
        // Labels are written as they are met. The four lists are filled in the same pass and
        // printed afterwards, one line per category.
        List<string> panels = new List<string>(), boxes = new List<string>(), buttons = new List<string>(), sprites = new List<string>();
        foreach (GameObject go in EngineHost.Objects) {
            if (!go.activeInHierarchy) continue;
            UILabel label = go.GetComponent<UILabel>();
            // A disabled label stays hidden even on an active object; RateLabel in MainMenu is one
            // example.
            if (label != null && label.enabled) view.AppendLine("  " + go.name + ": " + label.text);
            if (go.GetComponent<UIPanel>() != null) panels.Add(go.name);
            UICheckbox box = go.GetComponent<UICheckbox>();
            Collider collider = go.GetComponent<Collider>();
            List<string> parts = new List<string>();
            // Active direct children that carry a UISprite are listed in parentheses after the
            // name. For example, a level button shows "Level (White)", because its Lock, Green,
            // Gold and Medal sprites start inactive.
            foreach (Transform child in go.transform) {
                if (child.gameObject.activeSelf && child.GetComponent<UISprite>() != null) parts.Add(Sprite(child.GetComponent<UISprite>()));
            }
            string shown = go.name + (parts.Count > 0 ? " (" + string.Join(", ", parts) + ")" : string.Empty);
            // The checks run in order. A checkbox comes first; then an enabled collider that is
            // not an Orthello sprite counts as a button; otherwise a UISprite counts only when its
            // parent has no collider, since sprites under a button already appear in its
            // parentheses.
            if (box != null) boxes.Add(shown + (box.isChecked ? " [x]" : " [ ]"));
            else if (collider != null && collider.enabled && go.GetComponent<OTObject>() == null) buttons.Add(shown);
            else if (go.GetComponent<UISprite>() != null && go.transform.parent.GetComponent<Collider>() == null) sprites.Add(Sprite(go.GetComponent<UISprite>()));
        }
        Line(view, "panels", panels);
        Line(view, "checkboxes", boxes);
        Line(view, "buttons", buttons);
        Line(view, "sprites", sprites);
        Line(view, "gui", GUI.Captions);
        List<string> audio = new List<string>();
        foreach (AudioSource source in Object.FindObjectsOfType(typeof(AudioSource))) {
            // Playback time is shown with one decimal, so 3.46 s prints as "3.5s". The invariant
            // culture keeps the decimal point a point.
            audio.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} at {2:F1}s{3}", source.name,
                source.isPlaying ? "playing" : "paused", source.time, source.mute ? " (muted)" : string.Empty));
        }
        Line(view, "audio", audio);
        Boards(view);
        return view.ToString();
    }

    static string Sprite(UISprite sprite) {
        // The sprite name gets "=spriteName" only when spriteName is not empty.
        return sprite.name + (sprite.spriteName.Length > 0 ? "=" + sprite.spriteName : string.Empty);
    }

    static void Line(StringBuilder view, string title, List<string> items) {
        if (items.Count > 0) view.AppendLine(title + ": " + string.Join(", ", items));
    }

    static void Boards(StringBuilder view) {
        Level_Create create = Object.FindObjectOfType<Level_Create>();
        Level_CreatePack4 create4 = Object.FindObjectOfType<Level_CreatePack4>();
        Create_GUI editor = Object.FindObjectOfType<Create_GUI>();
        if (create != null) Board(view, "Grid", create.Grid, create.SizeArea);
        if (create4 != null) {
            Board(view, "Grid (floor)", create4.Grid, create4.SizeArea);
            Board(view, "Grid2 (wall)", create4.Grid2, create4.SizeArea);
        }
        if (editor != null) {
            // Editor board size comes from the slibe count: count / 2 is integer division, then
            // the square root is rounded. For example, 18 or 19 slibes give 9, and then 3.
            int size = (int)Math.Round(Math.Sqrt(editor.Slibes.Count / 2));
            Board(view, "Grid", editor.Grid, size);
            Board(view, "Grid2", editor.Grid2, size);
            List<string> palette = new List<string>();
            // The palette is every top-level sprite at y -300 or lower, the area CreateLevel
            // leaves below Grid2.
            foreach (OTObject sprite in Sprites()) {
                if (sprite.position.y <= -300) palette.Add(string.Format(CultureInfo.InvariantCulture, "{0} ({1}, {2})", sprite.name, sprite.position.x, sprite.position.y));
            }
            Line(view, "palette", palette);
        }
        // The legend appears only when at least one board was printed.
        if (create != null || create4 != null || editor != null) view.AppendLine(Legend);
    }

    /// <summary>Each cell as its tile and the creature on it, the top row first.</summary>
    static void Board(StringBuilder view, string title, GFRectGrid grid, int size) {
        // A size of zero or less prints nothing, not even the board's title.
        if (size <= 0) return;
        // Each cell has two layers, so a creature does not hide the tile under it.
        char[,] tiles = new char[size, size], creatures = new char[size, size];
        foreach (OTObject sprite in Sprites()) {
            // Grid coordinates are floored to a cell, and sprites outside 0 to size-1 are skipped.
            // For example, (2.7, -0.2) floors to (2, -1) and is dropped; this is how sprites of
            // the other board or the palette stay off.
            Vector3 cell = grid.WorldToGrid(sprite.position);
            int x = (int)Math.Floor(cell.x), y = (int)Math.Floor(cell.y);
            if (x < 0 || y < 0 || x >= size || y >= size) continue;
            char mark = Mark(sprite);
            // Cubes go to the creature layer, where a later cube overwrites an earlier one. Any
            // tile may replace a floor '.', but a floor never replaces another tile, so the order
            // FindObjectsOfType returns cannot hide a wall or mine under a floor.
            if (sprite.CompareTag("cube")) creatures[x, y] = mark;
            else if (tiles[x, y] == '\0' || tiles[x, y] == '.') tiles[x, y] = mark;
        }
        // The header gives the world centre of cell (0, 0), which is grid point (0.5, 0.5), and
        // the x spacing with at most one decimal: 100 prints "100", 37.5 prints "37.5".
        view.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}x{1}, cell (0, 0) at {2}, cells {3:0.#} apart",
            title, size, grid.GridToWorld(new Vector3(0.5f, 0.5f, 0)), grid.spacing.x));
        // Rows print from the highest y down, so the top row comes first.
        for (int y = size - 1; y >= 0; y--) {
            StringBuilder row = new StringBuilder("  ");
            for (int x = 0; x < size; x++) {
                row.Append(tiles[x, y] == '\0' ? ' ' : tiles[x, y]);
                row.Append(creatures[x, y] == '\0' ? ' ' : creatures[x, y]);
                row.Append(' ');
            }
            // Each cell takes three characters: tile, creature, space, with an empty layer shown
            // as a space. For example, a floor under a creature prints ".C ", and trailing blanks
            // are trimmed.
            view.AppendLine(row.ToString().TrimEnd());
        }
    }

    static IEnumerable<OTObject> Sprites() {
        foreach (OTObject sprite in Object.FindObjectsOfType(typeof(OTObject))) {
            // Only top-level Orthello objects count. Children of a sprite, such as a cube's eyes
            // and mouth or a force's arrow, are left out so they are not drawn as extra tiles.
            if (sprite.transform.parent == null || sprite.transform.parent.GetComponent<OTObject>() == null) yield return sprite;
        }
    }

    static char Mark(OTObject sprite) {
        switch (sprite.tag) {
            case "slibe": return '.';
            case "wall": return '#';
            case "mine": return '*';
            case "escape": return 'E';
            case "cube":
                // The creature letter comes from protoType: one containing "inverse" gives I, one
                // containing "connected" gives K, anything else gives C. This matches the cube
                // prototype names in Scenes.
                return sprite.protoType.Contains("inverse") ? 'I' : sprite.protoType.Contains("connected") ? 'K' : 'C';
            case "force":
                // A force's direction is read from the name of its first child. The prototype's
                // child "right-0" gives '>', as does any name not starting with up, down or left.
                string arrow = sprite.transform.childCount > 0 ? sprite.transform.GetChild(0).name : string.Empty;
                return arrow.StartsWith("up") ? '^' : arrow.StartsWith("down") ? 'v' : arrow.StartsWith("left") ? '<' : '>';
        }
        return '?';
    }
}
