/*
 * Plays every shipped level of packs 1 to 4 by its stored short way and collects each mismatch in
 * a list, so one run reports every broken level instead of stopping at the first. For each level
 * it saves the hinted board, checks the minimum-moves label against the way's length, solves the
 * level, then compares the final board with the saved hint board.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The shipped levels: each is won with the medal by its shortWay, and its hints show the end.</summary>
public class LevelDataTests : Play {
    [Fact]
    public void EveryLevelIsWonWithTheMedalByItsShortWayAndItsHintsShowTheEnd() {
        List<string> faults = new List<string>();
        for (int pack = 1; pack <= 4; pack++) {
            for (int level = 1; level <= 20; level++) {
                string way = LevelDescriptions.GetShortWay(pack, level);
                // Set before every level so that each level starts with the same hint count,
                // whatever earlier levels did.
                Settings.HintCount = 5;
                Open(pack, level);
                Do("click Hint");
                string spots = Boards(pack);
                Do("click Hint");
                // The label is zero-padded to three digits, so a 7-move way must read 007.
                if (Text("MinMoves") != way.Length.ToString("000")) faults.Add(pack + "/" + level + " movescomp is not the way's length");
                Solve(pack, level);
                // After the last level of pack 4 the game goes to the Titles scene, where there is
                // no win panel or board to check, so in that case only the saved status is
                // checked.
                bool titles = EngineHost.SceneName == "Titles";
                if (Settings.GetStatusLevel(level, pack) != Settings.StatusLevel.Well || !titles && !(Shown("WinPanel") && Shown("Medal"))) {
                    faults.Add(pack + "/" + level + " not won with the medal by " + way);
                } else if (!titles && Boards(pack) != spots) {
                    faults.Add(pack + "/" + level + " hints differ from the end");
                }
            }
        }
        Assert.Empty(faults);
    }

    static string Boards(int pack) {
        // Pack 4 has two boards, floor and wall, so both are read and joined into one string; the
        // other packs have a single grid.
        return pack < 4 ? Board("Grid") : Board("Grid (floor)") + " | " + Board("Grid2 (wall)");
    }
}
