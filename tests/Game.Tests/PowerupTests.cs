/*
 * Covers powerups in a level. Upgraded prepares the map state in the callback LevelScene.Load
 * runs: it unlocks a power and buys its upgrades. PowerupTests follows one spawned power from its
 * seat to its end. PowerupRuleTests checks which powers the manager holds, their durations, and
 * each type's effect while it runs.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class PowerupTests
{
	/// <summary>On the map: the power was unlocked and bought up to that level in the shop.</summary>
	static void Upgraded(GameContext context, string power, int level)
	{
		context.Get<MapStateModel>().AddToUnlocked(power);
		var group = context.Get<ItemGroupConfigModel>().GetConfig(power);
		// Each pass buys one level of the power's group, so a level of 2 means two upgrades.
		for (int i = 0; i < level; i++) context.Get<ItemServices>().UpgradeToNextLevel(group, null);
	}

	[Fact]
	public void ASpawnedPowerupPickedByTheHeroRunsForTheLevelsDurationPlusItsUpgrade()
	{
		var context = LevelScene.Load("3", c => Upgraded(c, "Invisibility", 2));
		LevelScene.StartGameplay();
		var powerups = Game.game.powerupManager;
		// By 4.2 s of play exactly one pickup must be on a seat; Single fails if there is none or
		// several.
		World.Run(4.2f);
		var seat = Game.game.allSeats.Single(s => s.pickup != null);
		var power = (Powerup)seat.pickup;
		Assert.Equal(PowerupConfigData.Type.INVISIBILITY, power.powerType);

		Game.game.hero.StartWalkingToSeat(seat);
		World.Run(2);
		Assert.Equal(power, powerups.activePower);
		// The power lasts the level's 6 seconds plus 2 for the two bought upgrades.
		Assert.Equal(6 + 2, power.duration);
		Assert.True(Game.game.hero.invisibilityFX.gameObject.activeSelf);

		// After 6 of its 8 seconds the power is still active; 2.2 more carry it past its end.
		World.Run(6);
		Assert.Equal(power, powerups.activePower);
		World.Run(2.2f);
		Assert.Null(powerups.activePower);
		Assert.False(Game.game.hero.invisibilityFX.gameObject.activeSelf);
	}
}

public class PowerupRuleTests
{
	[Fact]
	public void OnlyUnlockedPowersSpawnAndEachLastsItsLevelsDurationPlusUpgradeAndOutfitBonus()
	{
		// Four powers are unlocked, Invisibility gets two upgrades and the pirate outfit is worn,
		// so only Invisibility collects both bonuses.
		var context = LevelScene.Load("3", c =>
		{
			foreach (var power in new[] { "Invisibility", "Odie", "Pookie", "Timefreeze" }) c.Get<MapStateModel>().AddToUnlocked(power);
			var group = c.Get<ItemGroupConfigModel>().GetConfig("Invisibility");
			c.Get<ItemServices>().UpgradeToNextLevel(group, null);
			c.Get<ItemServices>().UpgradeToNextLevel(group, null);
			c.Get<InventoryStateModel>().IncreaseQuantity("PirateOutfit", 1);
			c.Get<InventoryStateModel>().SetItemInUse("PirateOutfit");
		});
		var durations = Game.game.powerupManager.powers.ToDictionary(p => p.powerType, p => p.duration);
		// Only the four unlocked powers are in the manager, so Lasagna, which is not unlocked
		// here, is absent.
		Assert.Equal(4, durations.Count);
		// For Invisibility, 6 from the level, 2 from the upgrades and 3 from the outfit give 11;
		// the others keep their level values.
		Assert.Equal(6 + 2 + 3, durations[PowerupConfigData.Type.INVISIBILITY]);
		Assert.Equal(6, durations[PowerupConfigData.Type.ODIE]);
		Assert.Equal(5, durations[PowerupConfigData.Type.POOKIE]);
		Assert.Equal(5, durations[PowerupConfigData.Type.TIMEFREEZE]);
	}

	[Theory]
	[InlineData("Invisibility")]
	[InlineData("Odie")]
	[InlineData("Pookie")]
	[InlineData("Timefreeze")]
	[InlineData("Lasagna")]
	public void EachPowerHasItsEffectUntilItsTimeRunsOut(string name)
	{
		var context = LevelScene.Load("10", c => c.Get<MapStateModel>().AddToUnlocked(name));
		LevelScene.StartGameplay();
		var game = Game.game;
		var patron = LevelScene.WalkToPatron(0);
		// The power is matched by its type name in upper case, so "Timefreeze" finds TIMEFREEZE.
		var power = game.powerupManager.powers.Single(p => p.powerType.ToString() == name.ToUpperInvariant());
		var caught = false;
		context.Get<Caught>().AddListener(() => caught = true);
		float timeLeft = game.levelTimeLeft;
		// The power is started through the signal, not picked up, so each case can check its
		// effect at once.
		context.Get<PowerUpStarted>().Dispatch(power);
		switch (power.powerType)
		{
			case PowerupConfigData.Type.INVISIBILITY:
				game.hero.ReactToBeamHit(false);
				Assert.False(caught);
				break;
			case PowerupConfigData.Type.ODIE:
				World.Run(2);
				Assert.Equal(WatcherBeam.State.DISTRACTED, game.watcherBeam.state);
				break;
			case PowerupConfigData.Type.POOKIE:
				Assert.True(game.hero.cuteFX.gameObject.activeSelf);
				World.Run(1);
				Assert.Equal(game.feedBar.emoticonPink, patron.EmoticonIcon.sprite);
				break;
			case PowerupConfigData.Type.TIMEFREEZE:
				// Time freeze is expected to have added its whole duration to the time left,
				// within a hundredth.
				Assert.Equal(timeLeft + power.duration, game.levelTimeLeft, 0.01);
				break;
			case PowerupConfigData.Type.LASAGNA:
				Assert.Equal(2, game.hero.feedingSpeedupFactor());
				break;
		}
		// A tenth of a second past the duration, no power may be active.
		World.Run(power.duration + 0.1f);
		Assert.Null(game.powerupManager.activePower);
	}
}
