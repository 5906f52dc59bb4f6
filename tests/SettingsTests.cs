/*
 * Calls Settings directly, with no UI, to check its rules. Status values never fall, open levels
 * are counted and the first locked level is found, and medals are counted with the need for each
 * pack. It also checks the range of stored best moves, the pack limit, the starting hint count,
 * the upgrade on the first start of a version, and a one-time analytics event.
 */
using UnityEngine;
using Xunit;
using Status = Settings.StatusLevel;

/// <summary>The rules kept in Settings.</summary>
public class SettingsTests : Play {
    [Fact]
    public void StatusOnlyRises() {
        // SetStatusLevel takes the pack first and GetStatusLevel takes the level first, so (2, 3)
        // is read back as (3, 2). The later Pass, lower than Well, is ignored.
        Settings.SetStatusLevel(2, 3, Status.Well);
        Settings.SetStatusLevel(2, 3, Status.Pass);
        Assert.Equal(Status.Well, Settings.GetStatusLevel(3, 2));
        Settings.CurrentLevelPack = 2;
        // With one argument the level is taken in the current pack, set just above.
        Settings.SetStatusLevel(4, Status.Open);
        Settings.SetStatusLevel(4, Status.Lock);
        Assert.Equal(Status.Open, Settings.GetStatusLevel(4));
    }

    [Fact]
    public void CountsOpenLevelsAndFindsTheFirstLocked() {
        Settings.SetStatusLevel(1, 2, Status.Pass);
        Settings.SetStatusLevel(1, 3, Status.Open);
        Assert.Equal(2, Settings.GetOpenLevels(1));
        Assert.Equal(4, Settings.GetFirstLock(1));
        // Once levels 4 to 20 are Well, no locked level remains and -1 is returned.
        for (int level = 4; level <= 20; level++) Settings.SetStatusLevel(1, level, Status.Well);
        Assert.Equal(-1, Settings.GetFirstLock(1));
    }

    [Fact]
    public void MedalsCountPacksOneToThreeAndTheNeedDropsOnceThePreviousPackIsPassed() {
        Settings.SetStatusLevel(3, 5, Status.Well);
        Settings.SetStatusLevel(4, 5, Status.Well);
        Settings.SetStatusLevel(2, 20, Status.Well);
        // Pack 4 medals are not counted, so Well in pack 3 and pack 2 gives 2.
        Assert.Equal(2, Settings.CountMedals());
        Settings.CurrentLevelPack = 4;
        Assert.Equal(20, Settings.NeedMedalPack);
        Settings.CurrentLevelPack = 3;
        // Pack 3 needs 0 because the last level of pack 2 is won. Packs 2 and 4, whose previous
        // packs are not passed, keep their needs of 7 and 20.
        Assert.Equal(0, Settings.NeedMedalPack);
        Settings.CurrentLevelPack = 2;
        Assert.Equal(7, Settings.NeedMedalPack);
    }

    [Fact]
    public void BestMovesReadZeroWhenNoneOrAThousandAndMore() {
        Assert.Equal(0, Settings.GetPlayerMinMoves(1, 2));
        Settings.SetPlayerMinMoves(1, 2, 1000);
        // A stored 1000 reads back as 0, the same as no value, while 999 is kept.
        Assert.Equal(0, Settings.GetPlayerMinMoves(1, 2));
        Settings.SetPlayerMinMoves(1, 2, 999);
        Assert.Equal(999, Settings.GetPlayerMinMoves(1, 2));
    }

    [Fact]
    public void PackAboveFourIsIgnoredAndHintsStartAtFive() {
        Settings.CurrentLevelPack = 5;
        Assert.Equal(1, Settings.CurrentLevelPack);
        Assert.Equal(5, Settings.HintCount);
        Restart();
        Assert.Equal(1, Settings.CurrentLevelPack);
    }

    [Fact]
    public void FirstStartOfThisVersionPromotesAndOpensInEveryPack() {
        // Install resets to a fresh install, so the restart below counts as this version's first
        // start. Before it, level 2 of packs 1 and 2 has a best of 1 move and level 1 has 100.
        // After it, the 1-move level becomes Well, the 100-move level stays Pass, and the next
        // level opens.
        Install();
        foreach (int pack in new[] { 1, 2 }) {
            Settings.SetStatusLevel(pack, 1, Status.Pass);
            Settings.SetStatusLevel(pack, 2, Status.Pass);
            Settings.SetPlayerMinMoves(pack, 1, 100);
            Settings.SetPlayerMinMoves(pack, 2, 1);
        }
        Settings.SetStatusLevel(3, 1, Status.Pass);
        Settings.SetPlayerMinMoves(3, 1, 1);
        Restart();
        foreach (int pack in new[] { 1, 2 }) {
            Assert.Equal(Status.Well, Settings.GetStatusLevel(2, pack));
            Assert.Equal(Status.Pass, Settings.GetStatusLevel(1, pack));
            Assert.Equal(Status.Open, Settings.GetStatusLevel(3, pack));
        }
        Assert.Equal(Status.Well, Settings.GetStatusLevel(1, 3));
        Assert.Equal(Status.Open, Settings.GetStatusLevel(2, 3));
    }

    [Fact]
    public void OneTimeEventIsSentOnce() {
        // The event is logged on the first start only; a restart must not log it again.
        Assert.Single(EngineHost.Log, line => line.StartsWith("Analytics event: OS"));
        Restart();
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Analytics event: OS"));
    }
}
