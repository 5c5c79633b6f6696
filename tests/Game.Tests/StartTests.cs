/*
 * Checks that the started game context is complete. One test runs the first-scene kick-off for one
 * second of game time and checks the end state of its chain. The other resolves every
 * Inject-marked property of every type in the game assembly and reports each one that throws.
 */
using System;
using System.Linq;
using System.Reflection;
using strange.extensions.command.impl;
using TabTale;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void KickOffRunsTheWholeChainThroughTheStartedContext()
	{
		var context = World.Start();
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		var kickOff = new GameObject("KickOff").AddComponent<KickOff>();
		kickOff.BackButtonListener = Resources.Load<GameObject>("Prefabs/TapToPlayBackButtonListener");
		// One second is 30 frames at World.Run's rate of 30 frames per second.
		World.Run(1);

		Assert.True(TTPlayerPrefs.GetValue("GAME_ALREADY_STARTED", false));
		Assert.True(context.Get<IGameManager>().IsInitialized);
		Assert.Equal("Shop", context.Get<IGUIManager>().GetWindowController("Shop").Id);
		// The chain's last step ran, so every step before it resolved.
		Assert.NotEmpty(context.Get<TutorialLevelStorage>().TutorialSteps);
	}

	[Fact]
	public void EveryInjectionOfEveryScriptResolvesFromTheStartedContext()
	{
		var context = World.Start();
		// Only declared instance properties, public or not, are scanned. Each one carrying
		// InjectAttribute is resolved by its type and the attribute's name. A failure is kept as
		// Type.Property: message, so one run lists all of them instead of stopping at the first.
		var failures = typeof(Game).Assembly.GetTypes()
			.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
				.Select(p => (type: t, property: p, inject: p.GetCustomAttribute<InjectAttribute>())))
			.Where(x => x.inject != null && !HandedOnByDispatch(x.type, x.property))
			.Select(x =>
			{
				try { context.injectionBinder.GetInstance(x.property.PropertyType, x.inject.name); return null; }
				catch (Exception e) { return x.type.Name + "." + x.property.Name + ": " + e.Message; }
			})
			.Where(f => f != null).ToList();
		Assert.Empty(failures);
	}

	/// <summary>A command's data (a config row, a result) comes with the dispatch of its signal.</summary>
	static bool HandedOnByDispatch(Type type, PropertyInfo property)
	{
		// The match is on the simple type name, so a property of type PlayerResult on a Command
		// subclass is skipped, while the same property on a non-command type is still resolved.
		return typeof(Command).IsAssignableFrom(type) && (property.PropertyType.Name.EndsWith("Data") || property.PropertyType.Name.EndsWith("Result"));
	}
}
