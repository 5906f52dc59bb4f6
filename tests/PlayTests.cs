/*
 * Builds small custom levels through Design and Open(1, 100), drives them with key and swipe
 * commands, and reads back the board string, the move labels, the win and defeat panels and the
 * saved Settings. The board string lists rows top first, joined by '/', with a creature written
 * right after the cell it stands on. Later tests play shipped levels to check the win, unlock,
 * next-level, pack-change and rate flows.
 */
using UnityEngine;
using Xunit;

/// <summary>Levels of packs 1-3, played with keys and swipes.</summary>
public class PlayTests : Play {
    /// <summary>
    /// movescomp is the move count the level is judged against; the rows follow top to bottom.
    /// </summary>
    void Level(int movescomp, params string[] floor) {
        Design(movescomp, floor);
        Open(1, 100);
    }

    [Fact]
    public void WinsWithTheMedalAtTheMinimumAndWithoutItAbove() {
        Level(2, "...", "...", "C.E");
        // Two moves meet the minimum of 2, so the medal is earned and the level is saved as Well.
        Do("right", "swipe right");
        Assert.True(Shown("WinPanel") && Shown("Medal"));
        Assert.Equal(Settings.StatusLevel.Well, Settings.GetStatusLevel(100, 1));
        // The analytics instance is cleared so the next win, in four moves, shows that the win
        // path does not throw without it and that no medal is given above the minimum.
        GoogleAnalytics.instance = null;
        Do("click Refresh", "up", "right", "right", "down");
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("NullReferenceException"));
        Assert.True(Shown("WinPanel"));
        Assert.False(Shown("Medal"));
    }

    [Fact]
    public void KeepsTheBestMovesAndWayOnlyWhenNotWorse() {
        Level(2, "...", "...", "C.E");
        Do("up", "right", "right", "down");
        Assert.Equal("004", Text("MyMinMoves"));
        Do("click Refresh", "right", "right");
        // The 2-move run beat 4 and was kept; this later 4-move run is worse and must not replace
        // it, so the best stays 2 with way _RR.
        Do("click Refresh", "up", "right", "right", "down");
        Assert.Equal(2, Settings.GetPlayerMinMoves());
        Assert.Equal("_RR", Settings.GetPlayerMinWay());
        Assert.Equal("__RR", Text("Way"));
    }

    [Fact]
    public void CreaturePushedIntoAWallGoesBackAndTheMoveCounts() {
        Level(5, "...", "E..", "C#.");
        Do("right");
        Assert.Equal(". . ./E . ./.C # .", Board("Grid"));
        Assert.Equal("001", Text("Moves"));
    }

    [Fact]
    public void CreaturesThatBumpBothGoBack() {
        // The second creature is blocked by #, so the first one bumps into it and both stay where
        // they were.
        Level(5, "...", "E..", "CC#");
        Do("right");
        Assert.Equal(". . ./E . ./.C .C #", Board("Grid"));
        Level(5, "...", "E..", "CI.");
        Do("right");
        Assert.Equal(". . ./E . ./.C .I .", Board("Grid"));
    }

    [Fact]
    public void MineEndsInDefeat() {
        Level(5, "...", "E..", "C*.");
        Do("right", "right");
        Assert.True(Shown("DefPanel"));
        Assert.Equal(". . ./E . ./. *C .", Board("Grid"));
    }

    [Fact]
    public void ArrowTileTurnsACreatureOn() {
        // Stepping right onto ^ turns the creature upward in the same move, so one key leaves it
        // in the middle of the board.
        Level(5, "...", "...", "C^E");
        Do("right");
        Assert.Equal(". . ./. .C ./. ^ E", Board("Grid"));
    }

    [Fact]
    public void InverseCreatureMovesTheOtherWay() {
        Level(5, "...", "E..", ".I.");
        Do("right");
        Assert.Equal(". . ./E . ./.I . .", Board("Grid"));
    }

    [Fact]
    public void KeysAreIgnoredWhilePausedAndWhileHintsShow() {
        Level(5, "...", "...", "C.E");
        Do("escape", "right");
        Assert.True(Host.Find("Pause").GetComponent<UICheckbox>().isChecked);
        Assert.False(Shown("PauseBack"));
        Assert.Equal(". . ./. . ./.C . E", Board("Grid"));
        // Escape again unpauses. A key pressed while hints are shown is also dropped, and only
        // after the second Hint click does right move the creature.
        Do("escape", "click Hint", "right", "click Hint");
        Assert.Equal(". . ./. . ./.C . E", Board("Grid"));
        Do("right");
        Assert.Equal(". . ./. . ./. .C E", Board("Grid"));
    }

    [Fact]
    public void LevelIsPlayedToTheWinAndTheNextLevelOpened() {
        // Level 1 passes through the story and tutorial panels before the level scene.
        Do("load ChooseScene", "click 01", "click SkipStory", "click SkipTutorial1");
        Solve(1, 1);
        Assert.True(Shown("WinPanel") && Shown("Medal"));
        Assert.Equal(Settings.StatusLevel.Open, Settings.GetStatusLevel(2, 1));
        Assert.Equal(LevelDescriptions.GetShortWay(1, 1).Length, Settings.GetPlayerMinMoves());
        Do("click Next");
        Assert.Equal("2", Text("LevelNumber"));
        Assert.False(Shown("WinPanel"));
        Solve(1, 2);
        // Escape from a level leads back to level selection.
        Do("escape");
        Assert.Equal("ChooseScene", EngineHost.SceneName);
    }

    [Fact]
    public void LastLevelOfAPackOpensTheNextPackAndNextLeadsToItsSelection() {
        Open(1, 20);
        Solve(1, 20);
        Assert.Equal(Settings.StatusLevel.Open, Settings.GetStatusLevel(1, 2));
        Do("click Next");
        Assert.Equal("ChooseScene", EngineHost.SceneName);
        Assert.Equal(2, Settings.CurrentLevelPack);
        Assert.Equal(1, Settings.CurrentLevel);
    }

    [Fact]
    public void FewOpenLevelsOpenTheFirstLockedOneToo() {
        // Only levels 1 and 6 are marked, yet winning 6 must still open level 2, the first locked
        // level in the pack.
        Settings.SetStatusLevel(1, 1, Settings.StatusLevel.Pass);
        Settings.SetStatusLevel(1, 6, Settings.StatusLevel.Open);
        Open(1, 6);
        Solve(1, 6);
        Assert.Equal(Settings.StatusLevel.Open, Settings.GetStatusLevel(2, 1));
    }

    [Fact]
    public void RatePanelAsksOnTheNextOpenLevel() {
        Open(1, 6);
        Solve(1, 6);
        Do("click Next");
        Assert.True(Shown("RatePanel"));
        // While the rate panel is up, keys do not move anything, so Moves stays at 000.
        Do("right");
        Assert.Equal("000", Text("Moves"));
        Do("click RateYes");
        Assert.False(Shown("RatePanel"));
        string page = Application.lastOpenedURL;
        Assert.True(Settings.isPushRate);
        Do("load MainMenu", "click Rate");
        // The menu's Rate button opens the same store page that the panel opened.
        Assert.Equal(page, Application.lastOpenedURL);
    }

    [Fact]
    public void LastLevelOfPackFourLeadsToTheTitles() {
        Open(4, 20);
        Solve(4, 20);
        // The move to Titles comes after a delay, so the test waits before checking the scene.
        Do("wait 2");
        Assert.Equal("Titles", EngineHost.SceneName);
    }
}
