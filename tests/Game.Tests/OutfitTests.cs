/*
 * Checks that an outfit put in use before a level loads changes the hero and the level's time.
 * Wearing builds the setup callback that LevelScene.Load runs on the context: it gives one of the
 * outfit, then marks it in use.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class OutfitTests
{
	static System.Action<GameContext> Wearing(string outfit)
	{
		return c =>
		{
			c.Get<InventoryStateModel>().IncreaseQuantity(outfit, 1);
			c.Get<InventoryStateModel>().SetItemInUse(outfit);
		};
	}

	[Fact]
	public void AnOutfitInUseDressesTheHeroAndAddsItsGameTime()
	{
		LevelScene.Load("1", Wearing("PirateOutfit"));
		var game = Game.game;
		Assert.Equal("PirateOutfit", game.activeOutfit.id);
		// Level 1's total is expected as 60 plus the outfit's 10, and the time left starts at the
		// same 70.
		Assert.Equal(60 + 10, game.levelTotalTime);
		Assert.Equal(70, game.levelTimeLeft);
		var outfit = game.hero.visual.Find("Outfit").GetComponentInChildren<OutfitElements>();
		Assert.Equal(outfit.DefaultAnimator, game.hero.outfitAnimator);
		Assert.Equal("PirateOutfit", game.chosenOutfit);
		// The default look is checked only by its z position being pushed past -1000.
		Assert.True(game.hero.defaultHeroAnimator.transform.position.z < -1000);
	}

	/// <summary>
	/// In level 7 the pirate outfit adds nothing and stays at 20, while the king's costume adds its
	/// 5.
	/// </summary>
	[Theory]
	[InlineData("PirateOutfit", 20)]
	[InlineData("CostumeKing", 20 + 5)]
	public void InBellyRumbleOnlyTheOutfitsHungerTimeCounts(string outfit, float total)
	{
		LevelScene.Load("7", Wearing(outfit));
		Assert.Equal(total, Game.game.levelTotalTime);
	}
}
