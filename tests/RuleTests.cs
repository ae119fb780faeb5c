/*
 * Checks single rules on small setups: each effect name and its type, how guard effects filter
 * others, how lasting and instant effects are stored, the change hook on stats, the push's speed
 * band, purchase refusals, the menu's fallback and how the data store reads values. Most tests
 * work on a bare BaseStats in the empty scene, the others on the shop or the ride from World.
 */
using System;
using SecureMe;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the game rests on.</summary>
public class RuleTests
{
    /// <summary>
    /// A fresh rider on an object of its own, in a scene that registers nothing, so no scene script
    /// changes its stats.
    /// </summary>
    static BaseStats Rider()
    {
        World.Start(World.EmptyScene);
        return new GameObject("Rider").AddComponent<BaseStats>();
    }

    [Theory]
    [InlineData(EffectFabric.MoneyIncrease, typeof(MoneyIncreaseEffect))]
    [InlineData(EffectFabric.SilverIncrease, typeof(MoneyIncreaseEffect))]
    [InlineData(EffectFabric.GoldIncrease, typeof(MoneyIncreaseEffect))]
    [InlineData(EffectFabric.SlowEffect, typeof(InstantSpeedChangeEffect))]
    [InlineData(EffectFabric.LongSlowEffect, typeof(TriggeredSlowEffect))]
    [InlineData(EffectFabric.ScoreMultEffect, typeof(TriggeredMultScore))]
    [InlineData(EffectFabric.DieEffect, typeof(instantKillEffect))]
    [InlineData(EffectFabric.EnergyIncrease, typeof(EnergyIncreaseEffect))]
    [InlineData(EffectFabric.SkateShieldEffect, typeof(SkateShieldEffect))]
    [InlineData(EffectFabric.SkateDashEffect, typeof(SkateDashEffect))]
    public void EffectFabricMakesTheEffectOfEachNameUnderThatName(string name, Type type)
    {
        // Each effect carries the name it was made under, so silver and gold keep their own names
        // though they share a type.
        var effect = EffectFabric.GetEffect(name);
        Assert.IsType(type, effect);
        Assert.Equal(name, effect.name);
    }

    [Fact]
    public void EffectFabricThrowsOnAnUnknownName()
    {
        Assert.Throws<UnityException>(() => EffectFabric.GetEffect("Nope"));
    }

    [Theory]
    [InlineData(EffectFabric.SkateShieldEffect)]
    [InlineData(EffectFabric.SkateDashEffect)]
    public void ShieldAndDashRefuseSlowsAndAllowTheRest(string guard)
    {
        // With a shield or dash active, both slows are refused: speed stays at the starting 30 and
        // the lasting slow is not stored, while gold still adds its 5.
        var rider = Rider();
        rider.AddEffect(EffectFabric.GetEffect(guard));
        rider.AddEffect(EffectFabric.GetEffect(EffectFabric.SlowEffect));
        rider.AddEffect(EffectFabric.GetEffect(EffectFabric.LongSlowEffect));
        rider.AddEffect(EffectFabric.GetEffect(EffectFabric.GoldIncrease));
        Assert.Equal(30f, rider.stats.speed);
        Assert.Null(rider.GetEffectByName(EffectFabric.LongSlowEffect));
        Assert.Equal(5f, rider.stats.money);
    }

    [Fact]
    public void ALastingEffectIsStoredOnceCountedAndEndsAtZeroWhileAnInstantOneIsNotStored()
    {
        var rider = Rider();
        // The same instance added twice is stored once but counted twice, so it needs two
        // removals. Its multiplier of 3 reaches pointsIncome on the next frame and falls back to 1
        // after the last removal.
        var mult = new TriggeredMultScore { name = EffectFabric.ScoreMultEffect, pointsMult = 3 };
        rider.AddEffect(mult);
        rider.AddEffect(mult);
        Assert.Single(rider.EffectList);
        World.Frames(1);
        Assert.Equal(3f, rider.stats.pointsIncome);
        rider.RemoveEffect(mult);
        Assert.Single(rider.EffectList);
        rider.RemoveEffect(mult);
        Assert.Empty(rider.EffectList);
        Assert.Equal(1f, rider.stats.pointsIncome);
        // An instant effect acts when added and is not kept: one MoneyIncrease gives 1.
        rider.AddEffect(EffectFabric.GetEffect(EffectFabric.MoneyIncrease));
        Assert.Empty(rider.EffectList);
        Assert.Equal(1f, rider.stats.money);
    }

    [Fact]
    public void OnChangeReplacesAValueBeforeItIsStored()
    {
        var stats = new NewStats();
        // The handler gets the value by ref before it is stored, so 5 is saved as 10.
        stats.onChange += (StatName name, ref object value) => { if (name == StatName.money) value = 2 * (float)value; };
        stats.money = 5;
        Assert.Equal(10f, stats.money);
    }

    [Fact]
    public void ThePushGoesOnUpToTopSpeedAndStartsAgainOnlyTenBelowIt()
    {
        var board = World.Ride();
        var stats = board.Stats.stats;
        var shoes = board.shoesContainer.GetComponent<Animation>();
        // From 125 the push carries speed past 129. Set back to 125 after that, within ten of the
        // top, the board coasts with idle shoes. At 119 the push and its animation start again.
        stats.speed = 125;
        World.Frames(40);
        Assert.True(stats.speed > 129);
        board.transform.position = Vector3.zero;
        stats.speed = 125;
        World.Frames(20);
        Assert.True(stats.speed <= 125);
        Assert.Equal("shoesIdle", shoes.playing);
        stats.speed = 119;
        World.Frames(2);
        Assert.True(stats.speed > 119);
        Assert.Equal("SkateAcceleration", shoes.playing);
    }

    [Fact]
    public void PurchaseRefusesAnOwnedBoardAnUnbuyableOneAndOneDearerThanTheMoney()
    {
        var list = World.Menu(money: 20000);
        // Basic is already owned, and Crystal needs a score of 1000 against a best of 0. After the
        // second Menu, 50 coins fall short of Christmas's 100. None of the three logs a purchase
        // or changes money or ownership.
        string log = World.Log(() => { list.PurchaseSkate(1); list.PurchaseSkate(2); });
        list = World.Menu(money: 50);
        log += World.Log(() => list.PurchaseSkate(0));
        Assert.Equal(50f, (float)StaticDataStore.TotalMoney);
        Assert.False(StaticDataStore.CheckSkateAvailable("Crystal"));
        Assert.False(StaticDataStore.CheckSkateAvailable("ChristmasSkate2016"));
        Assert.DoesNotContain("SkatePurchase", log);
    }

    [Fact]
    public void TappingABoardWhoseScoreRequirementIsUnmetDoesNothing()
    {
        var list = World.Menu(best: 999);
        // x 400 hits Crystal, which needs 1000 against a best of 999, so no popup opens and Basic
        // stays selected.
        World.Tap(400, 380);
        Assert.False(World.Find<BuySkatePopup>().isVisible);
        Assert.Equal(1, list.selectedSkateNum);
        Assert.Equal("Basic", (string)StaticDataStore.SelectedSkateId);
    }

    [Fact]
    public void AnUnknownSavedBoardFallsBackToBasic()
    {
        // A saved id that matches no board falls back to Basic at index 1.
        var list = World.Menu(selected: "Gone");
        Assert.Equal(1, list.selectedSkateNum);
        Assert.Same(list.SkatePrefabs[1], StaticDataStore.SelectedSkate);
    }

    [Fact]
    public void TheStoreReadsMoneyWholeSoundAsAFlagAndAPurchaseByItsKey()
    {
        World.Saved();
        // Money is stored as given but read back whole, so 12.7 is kept and reads as 12.
        StaticDataStore.TotalMoney = 12.7f;
        Assert.Equal(12f, (float)StaticDataStore.TotalMoney);
        Assert.Equal(12.7f, SecurePrefs.GetFloat("TotalMoney"));
        // The sound flag is stored as the integer 1.
        StaticDataStore.SoundDisabled = true;
        Assert.True(StaticDataStore.SoundDisabled);
        Assert.Equal(1, SecurePrefs.GetInt("SoundDisabled"));
        StaticDataStore.SoundDisabled = false;
        Assert.False(StaticDataStore.SoundDisabled);
        // Ownership is looked up by board id, so only the saved id is found.
        StaticDataStore.SavePurchasedSkate("Crystal");
        Assert.True(StaticDataStore.CheckSkateAvailable("Crystal"));
        Assert.False(StaticDataStore.CheckSkateAvailable("Longboard"));
    }
}
