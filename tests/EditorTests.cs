/*
 * Drives the level editor through text commands to check placing, turning, resizing, clearing,
 * saving and copying tiles. Boards come back as strings with rows separated by "/", top row first,
 * so cell (0, 0) is the first cell of the last row. Tiles are placed by dragging palette sprites,
 * which sit at y -300 or below, onto grid cells. The last test plays a level to its end and checks
 * that the cells saved by Way match the level's own hint spots, in order.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The level editor, and the hint spots saved from a level.</summary>
public class EditorTests : Play {
    static Create_GUI Editor { get { return Object.FindObjectOfType<Create_GUI>(); } }

    /// <summary>Drags a copy of the prototype from the palette onto a cell of a board.</summary>
    static void Place(string prototype, GFRectGrid grid, int x, int y) {
        foreach (OTObject sprite in Object.FindObjectsOfType(typeof(OTObject))) {
            // Only palette sprites qualify: a copy already on a board sits above y -300 and is
            // skipped, so each call drags from the palette.
            if (sprite.protoType != prototype || sprite.position.y > -300) continue;
            // Adding 0.5 aims at the cell's centre, for example (2, 2) becomes (2.5, 2.5) before
            // GridToWorld.
            Vector3 cell = grid.GridToWorld(new Vector3(x + 0.5f, y + 0.5f, 0));
            // The invariant culture keeps a decimal point in the coordinates whatever the
            // machine's locale.
            Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", sprite.name, cell.x, cell.y));
            return;
        }
    }

    static OTObject At(GFRectGrid grid, int x, int y) {
        foreach (OTObject sprite in Object.FindObjectsOfType(typeof(OTObject))) {
            Vector3 cell = grid.WorldToGrid(sprite.position);
            // The cast truncates toward zero, so a sprite at grid x -0.5 would read as column 0
            // without the non-negative check; "slibe" sprites never count as the tile on a cell.
            if (sprite.tag != "slibe" && (int)cell.x == x && (int)cell.y == y && cell.x >= 0 && cell.y >= 0) return sprite;
        }
        return null;
    }

    /// <summary>On a fresh install the editor's Start fails until the first Save.</summary>
    void OpenEditor() {
        Do("load CreateLevel");
        // Confirms that the fresh-install failure really happened before saving once and reloading
        // the editor.
        Assert.Contains(EngineHost.Log, line => line.StartsWith("FileNotFoundException"));
        Do("click Save", "load CreateLevel");
    }

    [Fact]
    public void TilesPlacedOnBothBoardsAreSavedAndPlayedAsPackFourLevelHundred() {
        OpenEditor();
        Place("cube", Editor.Grid, 0, 1);
        Place("escape", Editor.Grid2, 1, 1);
        Place("force", Editor.Grid, 2, 2);
        // One click turns the arrow placed at (2, 2), so it is saved pointing down ("v").
        Do("click " + At(Editor.Grid, 2, 2).name);
        Do("click Save");
        // Saving leaves the editor for ChooseScene, where EditorLevel opens the saved level.
        Assert.Equal("ChooseScene", EngineHost.SceneName);
        Do("click EditorLevel");
        Assert.Equal(". . . ./. . v ./.C . . ./. . . .", Board("Grid (floor)"));
        Assert.Equal(". . . ./. . . ./. E . ./. . . .", Board("Grid2 (wall)"));
    }

    [Fact]
    public void SaveWritesWallTilesSwappedAndReadsThemBackOntoTheSameCells() {
        OpenEditor();
        Place("wall", Editor.Grid2, 3, 0);
        Place("mine", Editor.Grid, 1, 2);
        string floor = Board("Grid"), wall = Board("Grid2");
        Do("click Save");
        // The wall placed at cell (3, 0) of the wall board must be stored in pack 4, level 100 as
        // PosX 4, PosY 3; reloading must then put it back on the same cell.
        Assert.Contains(LevelDescriptions.Read.GetPack(4).GetLevel(100).Objects, o => o.Tag == "wall" && o.PosX == 4 && o.PosY == 3);
        Do("load CreateLevel");
        Assert.Equal(floor, Board("Grid"));
        Assert.Equal(wall, Board("Grid2"));
    }

    [Fact]
    public void ArrowTileTurnsAQuarterAtEachClick() {
        OpenEditor();
        Place("force", Editor.Grid, 0, 0);
        string name = At(Editor.Grid, 0, 0).name;
        Assert.Equal(". . . ./. . . ./. . . ./> . . .", Board("Grid"));
        Do("click " + name);
        Assert.Equal(". . . ./. . . ./. . . ./v . . .", Board("Grid"));
        // Three more quarter turns make four in all, bringing the arrow back to ">".
        Do("click " + name, "click " + name, "click " + name);
        Assert.Equal(". . . ./. . . ./. . . ./> . . .", Board("Grid"));
    }

    [Fact]
    public void BoardGrowsAndShrinksKeepingTheTilesThatFit() {
        OpenEditor();
        Place("wall", Editor.Grid, 3, 3);
        Place("mine", Editor.Grid, 1, 0);
        Do("click Increase");
        // Growing from 4 to 5 keeps each tile on its cell: the mine at (1, 0) stays in the bottom
        // row and the wall at (3, 3) moves to the second of five rows.
        Assert.Equal(". . . . ./. . . # ./. . . . ./. . . . ./. * . . .", Board("Grid"));
        Do("click Decrease", "click Decrease");
        // Shrinking to 3 drops the wall at (3, 3), which no longer fits, and keeps the mine at (1,
        // 0).
        Assert.Equal(". . ./. . ./. * .", Board("Grid"));
    }

    [Fact]
    public void ClearEmptiesTheBoardsAndReCreateReadsTheSavedLevel() {
        OpenEditor();
        Place("wall", Editor.Grid, 1, 1);
        Do("click Save", "load CreateLevel", "click Clear");
        Assert.Equal(". . . ./. . . ./. . . ./. . . .", Board("Grid"));
        // Palette sprites stay below y -300, so only a wall still active on a board would fail
        // this check.
        Assert.DoesNotContain(EngineHost.Objects, go => go.tag == "wall" && go.activeInHierarchy && go.transform.position.y > -300);
        Do("click ReCreate");
        Assert.Equal(". . . ./. . . ./. # . ./. . . .", Board("Grid"));
    }

    [Fact]
    public void ReSaveCopiesTheFileOutWithoutOverwriting() {
        OpenEditor();
        // The directory is removed afterwards only if this test created it; files already there
        // are counted and left alone.
        bool made = !Directory.Exists("/sdcard");
        Directory.CreateDirectory("/sdcard");
        int before = Directory.GetFiles("/sdcard", "level*.xml").Length;
        try {
            Do("click ReSave", "click ReSave");
            Assert.Equal(before + 2, Directory.GetFiles("/sdcard", "level*.xml").Length);
            // Each ReSave writes levelN.xml, where N is the count of such files found before, so
            // the first copy is "level" + before and must equal the saved level file.
            Assert.Equal(File.ReadAllText(LevelDescriptions.path), File.ReadAllText("/sdcard/level" + before + ".xml"));
        } finally {
            for (int i = before; i < before + 2; i++) File.Delete("/sdcard/level" + i + ".xml");
            if (made) Directory.Delete("/sdcard");
        }
    }

    /// <summary>
    /// Played to its end, the creatures stand on the level's own hint spots; in pack 4 one of them
    /// on the wall, off its diagonal.
    /// </summary>
    [Fact]
    public void WayLabelSavesTheCreaturesCellsAsHintSpots() {
        Do("load CreateLevel", "click Save");
        SavedSpotsMatch(1, 1);
        int level = 1, size;
        while (!LevelDescriptions.GetLevel(4, level).Objects.Exists(o => o.Tag == "help" && o.PosX >= (size = LevelDescriptions.GetSizeLevel(4, level)) && o.PosX - size != o.PosY)) level++;
        SavedSpotsMatch(4, level);
    }

    void SavedSpotsMatch(int pack, int level) {
        Open(pack, level);
        Solve(pack, level);
        Do("click Way");
        // Rereads the saved descriptions so that the cells Way just wrote are the ones compared.
        LevelDescriptions.open();
        var saved = LevelDescriptions.Read.GetPack(pack).GetLevel(level).Objects;
        var spots = LevelDescriptions.GetLevel(pack, level).Objects.FindAll(o => o.Tag == "help");
        Assert.Equal(spots.Count, saved.Count);
        // Spots are matched by index, so Way must save them in the level's own order.
        for (int i = 0; i < spots.Count; i++) {
            Assert.Equal(new Vector2(spots[i].PosX, spots[i].PosY), new Vector2(saved[i].PosX, saved[i].PosY));
        }
    }
}
