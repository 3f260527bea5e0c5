/*
 * Checks the settlement and fragment rules in process against the shared game state, which is why
 * the class is in the "game" xUnit collection, whose tests run one at a time. Each test starts
 * from Game.Fresh(), which returns the cache info that the rules read and write. A few tests then
 * advance the game with Game.Run so the panels they opened settle.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Settlement drops, fragments and merging, the theme's hidden fragments, the finish, the offline box.</summary>
[Collection("game")]
public class PlayRuleTests
{
    [Fact]
    public void AFirstPlayDropsItsFixedFragmentAReplayOneOfItsThemeThenNothing()
    {
        var info = Game.Fresh();
        var level = Levels.GetLevel(1);
        // The first settle of level 1 gives its fixed drop, adds it and archives the level. The
        // replay gives a random drop of the same fragment but does not add it, so the count stays
        // at 1.
        var first = Settles.Settle(level);
        Assert.Equal(DropType.Fixed, first.type);
        Assert.Equal(new[] { 1001, 1 }, first.drops);
        Assert.True(first.isFirstPlay && first.isFirstDrop);
        Assert.Contains(1, info.ArchLevels);
        Assert.Equal(1, info.GetItemNum(1001));

        var replay = Settles.Settle(level);
        Assert.Equal(DropType.Random, replay.type);
        Assert.Equal(new[] { 1001, 1 }, replay.drops);
        Assert.False(replay.isFirstPlay || replay.isFirstDrop);
        Assert.Equal(1, info.GetItemNum(1001));

        // Once the level is in RepeatLevels, settling it again drops nothing.
        info.RepeatLevels.Add(1);
        Assert.Equal(DropType.None, Settles.Settle(level).type);
    }

    [Fact]
    public void ARateHitsBelowItsValueAndTheMailBoxDropsOnlyStartedFragments()
    {
        // IsHit(x) is true only when x is below the rate: 60 hits 59 but not 60. Without an
        // argument, 100 hits and 0 misses.
        Assert.True(60.IsHit(59));
        Assert.False(60.IsHit(60));
        Assert.True(100.IsHit());
        Assert.False(0.IsHit());

        var info = Game.Fresh();
        var mailLevel = Levels.GetLevel(2);
        // With no fragment started, level 2's mail box drops nothing; after one fragment of 1002
        // is added, it drops another 1002. Level 7 gets null rather than a settle of type None.
        Assert.Equal(DropType.None, Settles.SettleMail(mailLevel).type);
        info.AddFragment(1002, 1);
        var mail = Settles.SettleMail(mailLevel);
        Assert.Equal(DropType.Random, mail.type);
        Assert.Equal(new[] { 1002, 1 }, mail.drops);
        Assert.Null(Settles.SettleMail(Levels.GetLevel(7)));
    }

    [Fact]
    public void FragmentsMergeIntoAnUnlockedHiddenLevelAndStopCounting()
    {
        var info = Game.Fresh();
        // Temporary fragments don't count until ClearTemps adds them, which makes 2 held.
        info.AddTempFragment(1001, 2);
        Assert.Equal(0, info.GetItemNum(1001));
        info.ClearTemps();
        Assert.Equal(2, info.GetItemNum(1001));
        // The third fragment of 1001 reaches Num 3, unlocks hidden level 101 and removes the
        // entry. Later fragments of 1001 are not counted.
        info.AddFragment(1001, 1);
        Assert.Contains(101, info.UnlockedLevels);
        Assert.False(info.Fragments.ContainsKey(1001));
        Assert.Equal(3, Items.GetItem(1001).Num);
        info.AddFragment(1001, 1);
        Assert.False(info.Fragments.ContainsKey(1001));
        // An unknown id, and a fragment of 1002 added after 102 is archived, both leave Fragments
        // empty.
        info.AddFragment(1001 + 999, 1);
        info.ArchLevels.Add(102);
        info.AddFragment(1002, 1);
        Assert.Empty(info.Fragments);
    }

    [Fact]
    public void FinishingEveryNormalLevelOfAThemeGrantsTheFirstFragmentOfItsHiddenLevels()
    {
        var info = Game.Fresh();
        // Archiving levels 1 to 14 grants nothing. Adding 15 grants one each of 1001 and 1004, and
        // checking again adds nothing more.
        for (int id = 1; id < 15; id++) info.ArchLevels.Add(id);
        Caches.CheckThemeFragments(1);
        Assert.Equal(0, info.GetItemNum(1001));
        info.ArchLevels.Add(15);
        Caches.CheckThemeFragments(1);
        Assert.Equal(1, info.GetItemNum(1001));
        Assert.Equal(1, info.GetItemNum(1004));
        Caches.CheckThemeFragments(1);
        Assert.Equal(1, info.GetItemNum(1001));
    }

    [Fact]
    public void ALevelIsSettledOnceHoweverOftenItsFinishIsCalled()
    {
        var info = Game.Fresh();
        // Calling OnGameFinished twice settles only once: one fragment, the Finished state and
        // settlement shown. Hiding the panel and running 0.1 s leave the UI closed for later
        // tests.
        GameControl.Instance.ChooseLevel(1, false);
        GameControl.Instance.OnGameFinished();
        GameControl.Instance.OnGameFinished();
        Assert.Equal(GameState.Finished, GameControl.Instance.GameState);
        Assert.Equal(1, info.GetItemNum(1001));
        Assert.True(SettlePanel.Instance.IsVisible);
        SettlePanel.Instance.Hide();
        Game.Run(0.1f);
    }

    [Fact]
    public void TheOfflineBoxComesThreeTimesADayThirtyMinutesApart()
    {
        var info = Game.Fresh();
        // With no fragment started there is no box, and NextOffLineBox is 0.
        Assert.False(Settles.HasOffLineBox());
        Assert.Equal(0, Settles.NextOffLineBox());
        info.AddFragment(1001, 1);
        Assert.True(Settles.HasOffLineBox());

        var now = TimeUtils.ToTimeStamp(DateTime.Now);
        // The time is clamped to the start of today so the entry counts as today even just after
        // midnight. The next box is due 1800 s after it.
        var tenMinutesAgo = Math.Max(now - 600, TimeUtils.ToTimeStamp(DateTime.Today));
        info.LastBoxTime.Add(tenMinutesAgo);
        Assert.False(Settles.HasOffLineBox());
        Assert.Equal(tenMinutesAgo + 1800, Settles.NextOffLineBox());

        info.LastBoxTime.Clear();
        // Three boxes today use up the day, and NextOffLineBox then gives 0 rather than a time.
        info.LastBoxTime.AddRange(new[] { now, now, now });
        Assert.False(Settles.HasOffLineBox());
        Assert.Equal(0, Settles.NextOffLineBox());

        // Entries from an hour before today are stale, so a box is available and the list is
        // emptied.
        var yesterday = TimeUtils.ToTimeStamp(DateTime.Today.AddHours(-1));
        info.LastBoxTime.Clear();
        info.LastBoxTime.AddRange(new[] { yesterday, yesterday, yesterday });
        Assert.True(Settles.HasOffLineBox());
        Assert.Empty(info.LastBoxTime);
    }
}
