/*
 * Checks level selection and the tutorial scene. Each level button must show the child marks that
 * match its saved status, and locked levels and packs must refuse to open. The tutorial must show
 * the story, then the pack's own panel, and lead into the level scene.
 */
using UnityEngine;
using Xunit;

/// <summary>Level select and the tutorial.</summary>
public class SelectTests : Play {
    /// <summary>
    /// Returns true only when the button has an active child with that name; a hidden child counts
    /// as absent.
    /// </summary>
    static bool Mark(string button, string mark) {
        foreach (Transform child in Host.Find(button).transform) {
            if (child.name == mark && child.gameObject.activeSelf) return true;
        }
        return false;
    }

    [Fact]
    public void LevelButtonsShowTheirStatusAndOpenLevels() {
        Settings.SetStatusLevel(1, 2, Settings.StatusLevel.Pass);
        Settings.SetStatusLevel(1, 3, Settings.StatusLevel.Well);
        Settings.SetStatusLevel(1, 4, Settings.StatusLevel.Open);
        Do("load ChooseScene");
        Assert.True(Mark("02", "Green") && !Mark("02", "Lock"));
        Assert.True(Mark("03", "Gold") && Mark("03", "Medal"));
        Assert.True(Mark("04", "White") && Mark("04", "Number") && !Mark("04", "Lock"));
        // Level 5 has no status set, so it is locked and clicking it must leave the scene
        // unchanged.
        Assert.True(Mark("05", "Lock"));
        Do("click 05");
        Assert.Equal("ChooseScene", EngineHost.SceneName);
        Do("click 04");
        Assert.Equal("LevelPack1", EngineHost.SceneName);
        Assert.Equal(4, Settings.CurrentLevel);
        Do("load ChooseScene", "click Pack2");
        Assert.Equal(2, Settings.CurrentLevelPack);
        Assert.True(Mark("01", "Lock"));
        Do("click 01");
        Assert.Equal("ChooseScene", EngineHost.SceneName);
    }

    [Fact]
    public void TutorialShowsThePanelOfThePackAndLeadsIntoIt() {
        Do("load ChooseScene", "click 01");
        Assert.True(Shown("Story") && !Shown("Tutorial1"));
        Do("click SkipStory");
        Assert.True(Shown("Tutorial1") && !Shown("Story"));
        Do("click SkipTutorial1");
        Assert.Equal("LevelPack1", EngineHost.SceneName);
        // For pack 3 the tutorial skips the story and shows Tutorial3 at once; escape then leads
        // back to selection.
        Settings.CurrentLevelPack = 3;
        Do("load Tutorial");
        Assert.True(Shown("Tutorial3") && !Shown("Story"));
        Do("escape");
        Assert.Equal("ChooseScene", EngineHost.SceneName);
    }
}
