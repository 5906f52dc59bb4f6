/*
 * Checks the XXML1 level format, the Xlevel switch and the level descriptions: adding, replacing
 * and renumbering levels. WriteXml builds a small level file with two objects at indices 0 and 1,
 * which the tests read back through the loaders. Static switches and caches that a test changes
 * are reset in finally blocks so that later tests start clean.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Level files: the XXML1 form, the descriptions and the editable file.</summary>
public class FileTests : Play {
    string WriteXml(string name, int size, int number, int pack) {
        string file = Path.Combine(Folder, name);
        XXML1.CreateXml(file);
        XXML1.WriteLevel(file, size, number, pack);
        XXML1.WritePlayobject(file, new PlayObject { Pos = new Vector2(1.5f, 2.5f), Tag = "cube", Prototype = "cube inverse" }, 0);
        XXML1.WritePlayobject(file, new PlayObject { Pos = new Vector2(3.5f, 0.5f), Tag = "wall", Prototype = "wall" }, 1);
        return file;
    }

    [Fact]
    public void XmlLevelIsWrittenAndReadBack() {
        string file = WriteXml("level.xml", 5, 3, 2);
        Assert.Equal(5, XXML1.LoadLevel(file));
        PlayObject cube = XXML1.LoadPlayObject(file, 0);
        Assert.Equal(new Vector2(1.5f, 2.5f), cube.Pos);
        Assert.Equal("cube inverse", cube.Prototype);
        Assert.Equal("wall", XXML1.LoadPlayObject(file, 1).Tag);
        // Only indices 0 and 1 were written, so index 2 gives null.
        Assert.Null(XXML1.LoadPlayObject(file, 2));
    }

    [Fact]
    public void TestxmlWritesItsThreeAssets() {
        string current = Directory.GetCurrentDirectory();
        // The relative "D:" folder resolves under Folder only while it is the current directory;
        // the finally block restores the old one.
        Directory.SetCurrentDirectory(Folder);
        try {
            // The assets go to D:/ as on the Windows editor machine: D: is a folder here, and the
            // XML reader, which reads the path the Windows way, is led to the same files.
            Directory.CreateDirectory("D:");
            for (int i = 1; i <= 3; i++) File.CreateSymbolicLink("D:\\zLevel" + i + ".xml", "D:/zLevel" + i + ".xml");
            testxml writer = new GameObject("testxml").AddComponent<testxml>();
            // All three assets share one text, whose level is number 9, size 4, pack 3.
            writer.aaa1 = writer.aaa2 = writer.aaa3 = new TextAsset(File.ReadAllText(WriteXml("asset.xml", 4, 9, 3)));
            writer.number1 = 1;
            writer.number2 = 2;
            writer.number3 = 3;
            Do("wait 0.1");
            string written = Path.Combine(Folder, "D:", "zLevel3.xml");
            Assert.Equal(4, XXML1.LoadLevel(written));
            // The third copy takes number3 as its number but keeps the asset's size 4 and pack 3.
            Assert.Contains("number=\"3\" size=\"4\" pack=\"3\"", File.ReadAllText(written));
            Assert.Equal(new Vector2(3.5f, 0.5f), XXML1.LoadPlayObject(written, 1).Pos);
        } finally {
            Directory.SetCurrentDirectory(current);
        }
    }

    [Fact]
    public void XlevelModeReadsTheFileAtPathForSizeAndMinimumMoves() {
        File.Copy(WriteXml("x.xml", 6, 1, 4), XXML1.path);
        XXML1.Xlevel = true;
        try {
            // With Xlevel set, the asset argument is passed as null, so size 6 can only come from
            // the file copied to XXML1.path.
            Assert.Equal(6, XXML1.LoadLevelAsset(null));
            Assert.Equal(50, XXML1.LoadMinMovesAsset(null));
        } finally {
            // Xlevel is static, so leaving it set would change what every later test loads.
            XXML1.Xlevel = false;
        }
    }

    [Fact]
    public void AddLevelReplacesAnExistingLevelAndAddObjectKeepsTheFirstOfAnId() {
        Design(7, new[] { "C..", "...", "..E" });
        Assert.Equal(3, LevelDescriptions.GetSizeLevelX());
        Assert.Equal(7, LevelDescriptions.GetMinMoveLevelX());
        // The C sits in the top row of three, so its centre is (0.5, 2.5).
        Assert.Equal(new Vector2(0.5f, 2.5f), LevelDescriptions.GetPLayObjectX(0).Pos);
        LevelDescriptionXml level = LevelDescriptions.Read.GetPack(4).GetLevel(100);
        ObjectDescriptionXml first = level.GetObject(0);
        // Id 0 is already taken by the C, so AddObject returns the existing object and the count
        // stays at 2 (C and E).
        Assert.Same(first, level.AddObject(new ObjectDescriptionXml(0, 2, 2, "mine", "mine")));
        Assert.Equal(2, level.Objects.Count);
        LevelDescriptions.AddLevel(5, 9);
        Assert.Equal(5, LevelDescriptions.GetSizeLevelX());
        // AddLevel replaces level 100 with a new size 5 level that has no objects.
        Assert.Null(LevelDescriptions.GetPLayObjectX(0));
    }

    [Fact]
    public void ChangeNumButtonRenumbersAndSortsPackFour() {
        FieldInfo cache = typeof(LevelDescriptions).GetField("_levelDescriptionsXml", BindingFlags.NonPublic | BindingFlags.Static);
        try {
            string fifteenth = LevelDescriptions.GetShortWay(4, 15);
            Do("load CreateLevel", "click ChangeNum");
            LevelDescriptions.open();
            var ids = LevelDescriptions.Read.GetPack(4).Levels.ConvertAll(l => l.Id);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 }, ids);
            // The level that was 15th comes first after sorting, recognised by its short way.
            Assert.Equal(fifteenth, LevelDescriptions.Read.GetPack(4).GetLevel(1).ShortWay);
        } finally {
            // Clearing the private static cache makes later tests read the descriptions from the
            // file again.
            cache.SetValue(null, null);
        }
    }
}
