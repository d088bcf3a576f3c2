/*
 * Checks rules shared by the boss fights. Arenas come from the other tests' builders, built on top
 * of the level that BossTest provides. Each test steps the engine with EngineHost.Frame or Frames,
 * then reads boss fields, engine state and the text each component's Save returns.
 */
using UnityEngine;
using Xunit;

public class BossRuleTests : BossTest
{
    [Fact]
    public void AWrongBellBreaksTheCodeSoOnlyTheWholeCodeBeginsKairalsBattle()
    {
        Kairal kairal = KairalTests.Belfry(out BelfryTopBellManager bells, out _);
        EngineHost.Frame();
        // The symbols go in one at a time. After these four the blocker must still be off and Save
        // must give "False", so this sequence has not begun the battle.
        foreach (string symbol in new[] { "1", "2", "2", "1" })
        {
            bells.AddSymbol(symbol);
        }
        Assert.False(kairal.goDownBlocker.activeSelf);
        Assert.Equal("False", bells.Save());
        // Two more single symbols must begin the battle, which raises goDownBlocker and turns the
        // saved text to "True".
        bells.AddSymbol("2");
        bells.AddSymbol("1");
        Assert.True(kairal.goDownBlocker.activeSelf);
        Assert.Equal("True", bells.Save());
    }

    [Fact]
    public void ARespawnResetsEveryBossFightUnderWay()
    {
        Kairal kairal = KairalTests.Belfry(out BelfryTopBellManager bells, out _);
        Twyst twyst = TwystTests.Tower();
        TreddorControl treddor = TreddorTests.Room();
        EngineHost.Frames(2);
        // Here AddSymbol takes the string "121" in one call, unlike the single symbols of the
        // first test.
        bells.AddSymbol("121");
        twyst.Activate();
        treddor.NotifyEndTrigger();
        // The long waits let the Treddor fight reach its door and lock state before its door is
        // hit and the lock material is checked.
        EngineHost.Frames(300);
        treddor.NotifyHitDoor();
        EngineHost.Frames(300);
        TwystTests.Ram(twyst.segments[0], body);
        Assert.True(twyst.segments[0].dead);
        Assert.True(kairal.music.isPlaying);
        Assert.Equal(treddor.black, treddor.lock1L.material);

        // Exploding the marble causes a respawn. After 100 frames each fight must be back at its
        // start: Kairal's music stops and the blocker drops, Twyst's segment is alive again, and
        // Treddor's lock turns green with its music off.
        marble.Explode();
        EngineHost.Frames(100);
        Assert.False(kairal.music.isPlaying);
        Assert.False(kairal.goDownBlocker.activeSelf);
        // The belfry fight must still be able to start after the reset.
        kairal.TriggerBeginBattle();
        Assert.True(kairal.goDownBlocker.activeSelf);
        Assert.False(twyst.segments[0].dead);
        Assert.False(twyst.bossMusic.sources[0].isPlaying);
        Assert.Equal(treddor.green, treddor.lock1L.material);
        Assert.False(treddor.music.isPlaying);
        NoErrors();
    }

    [Fact]
    public void ABossRewardIsPaidOnlyOnce()
    {
        Kairal kairal = KairalTests.Belfry(out _, out _);
        // The death prefab is instantiated twice, with 310 frames each time. The ion cell count
        // stays at 10, so the second death pays nothing, yet a second "Core(Clone)" still appears.
        Object.Instantiate(kairal.deathPrefab);
        EngineHost.Frames(310);
        Assert.Equal(10, Count<IonCell>());
        Object.Instantiate(kairal.deathPrefab);
        EngineHost.Frames(310);
        Assert.Equal(10, Count<IonCell>());
        Assert.Equal(2, Count("Core(Clone)"));

        TheFactory factory = FactoryTests.Outdoors().factory;
        // Activating the factory's death and cutscene manager, which starts inactive, must leave
        // the score at 0 while BossFlagSaving reports 100 boss ions.
        factory.GetComponentInChildren<TheFactoryDeathAndFinalCutsceneManager>(true).gameObject.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(0, IonInventory.instance.GetScore());
        Assert.Equal(100, BossFlagSaving.GetBossIons());
    }
}
