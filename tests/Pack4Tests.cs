/*
 * Checks pack 4, where a level spans a floor board and a wall board. A level must be won across
 * both boards, and the shortest way shows only once its status is set for the pack. A creature
 * must walk off the floor's right edge onto the wall and come back down.
 */
using Xunit;

/// <summary>Pack 4: the floor and the wall joined at the floor's right edge.</summary>
public class Pack4Tests : Play {
    [Fact]
    public void LevelIsWonAcrossBothBoardsAndShowsTheShortestWayOnceOpened() {
        Open(4, 1);
        Solve(4, 1);
        Assert.True(Shown("WinPanel"));
        Do("click ShowShortWay");
        Assert.False(Shown("ShortestWay"));
        Settings.SetStatusShortWay(4, true);
        Do("click ShowShortWay");
        Assert.Equal(LevelDescriptions.GetShortWay(4, 1), Text("ShortestWay"));
    }

    [Fact]
    public void CreatureCrossesFromFloorToWallAndBack() {
        Design(5, new[] { "...", ".C.", "..." }, new[] { "..E", "...", "..." });
        Open(4, 100);
        Do("right", "right");
        Assert.Equal(". . ./. . ./. . .", Board("Grid (floor)"));
        Assert.Equal(". . E/. . ./. .C .", Board("Grid2 (wall)"));
        Do("down");
        Assert.Equal(". . ./. . .C/. . .", Board("Grid (floor)"));
    }
}
