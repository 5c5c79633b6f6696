using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The level's scenes as the program reaches them: the start chain runs (KickOff), the map starts a
/// match in a level and loads "Game" and "LevelUI"; then the objects those scenes hold are built
/// with the fields the scenes set. The level's own objects come from Game's prefab loads.
/// </summary>
public static class LevelScene
{
	/// <summary>Starts the game, then the level; <paramref name="before"/> runs on the map, before the level loads.</summary>
	public static GameContext Load(string levelId, Action<GameContext> before = null)
	{
		var context = World.Start();
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();
		var kickOff = new GameObject("KickOff").AddComponent<KickOff>();
		kickOff.BackButtonListener = Resources.Load<GameObject>("Prefabs/TapToPlayBackButtonListener");
		World.Run(1);
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
		if (before != null) before(context);
		context.Get<MatchStateModel>().StartMatchInLevel(levelId);

		SceneManager.LoadScene("Game");
		SceneManager.LoadScene("LevelUI", LoadSceneMode.Additive);
		Engine.RunFrames(1);
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		var nav = new GameObject("PolyNav").AddComponent<PolyNav2D>();
		nav.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(40, 30);
		var root = new GameObject("Game");
		var game = root.AddComponent<Game>();
		var powerups = Fill(root.AddComponent<PowerupManager>());
		powerups.powerTomPrefab = Resources.Load<GameObject>("Prefabs/Powerups/Tom").GetComponent<Powerup>();
		powerups.powerPrefabs = new[] { "Invisibility", "Odie", "Pookie", "Timefreeze", "Lasagna" }
			.Select(p => Resources.Load<GameObject>("Prefabs/Powerups/" + p).GetComponent<Powerup>()).ToList();
		powerups.pickupSplashFX.gameObject.AddComponent<ParticleSystem>();
		var pickups = new GameObject("Pickups");
		foreach (var box in new[] { "MysteryBox", "MysteryBoxPremium" })
		{
			var pool = pickups.AddComponent<ObjectPooler>();
			pool.pooledObject = Resources.Load<GameObject>("Prefabs/Pickups/" + box);
			pool.pooledAmount = 2;
			pool.poolType = pool.pooledObject.GetComponent<Pickup>().pickupType;
		}
		pickups.AddComponent<PickupManager>();
		Fill(new GameObject("DistractingFriend").AddComponent<DistractingFriend>()).runSpeed = 8;
		game.polyNav = nav;
		game.patronLeftXMark = new GameObject("PatronLeftXMark").transform;
		game.WinEffectOnEndLevel = new GameObject("WinEffect");

		var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
		new GameObject("PatronEmoticonStateHolder", typeof(RectTransform)).transform.SetParent(canvas.transform);
		canvas.gameObject.AddComponent<LevelUIAnimEvents>();
		var ui = Fill(canvas.gameObject.AddComponent<LevelUI>());
		game.feedBar = Fill(ui.feedBar.AddComponent<FeedBar>());
		ui.feedBar.AddComponent<Animation>().clip = Resources.Load<AnimationClip>("feed_bar_pulse");
		for (int star = 0; star < 3; star++)
			Child("Image", Child("Star" + star, ui.scoreBarStars.transform, typeof(RectTransform)).transform, typeof(Image));
		foreach (var checkpoint in new[] { ui.LevelProgress.FirstCheckpoint, ui.LevelProgress.SecondCheckpoint, ui.LevelProgress.ThirdCheckpoint })
			Child("Star", checkpoint, typeof(Image));
		ui.LevelProgress.LevelProgressText.gameObject.AddComponent<Outline>();
		foreach (ObjectiveType type in Enum.GetValues(typeof(ObjectiveType)))
		{
			var objective = Child(type.ToString(), ui.ObjectiveProgress.transform, typeof(ObjectiveController));
			objective.GetComponent<ObjectiveController>().ObjectiveType = type;
			foreach (var part in new[] { "Time", "Time [Frozen]" }) Child(part, objective.transform, typeof(Text));
			Child("Frozen", objective.transform, typeof(RectTransform));
			foreach (var part in new[] { "Timer Background", "Hunger Timer Background" }) Child(part, objective.transform, typeof(Image));
			Child("Slider", objective.transform, typeof(Slider));
		}
		var images = Child("LevelImagesHolder", canvas.transform, typeof(LevelImagesHolder)).GetComponent<LevelImagesHolder>();
		images.levelImages = new List<Image>();
		images.returnPoint = Child("ReturnPoint", images.transform, typeof(RectTransform));
		foreach (var image in new[] { "soft_currency_mystery_box", "hard_currency_mystery_box", "tom_token", "default_reward" })
			Child(image, images.transform, typeof(Image));
		var notification = Child("BoosterNotification", canvas.transform, typeof(Animator)).AddComponent<ModalBoosterNotification>();
		notification.iconImage = Child("Icon", notification.transform, typeof(Image)).GetComponent<Image>();
		// The level's tutorial, its overlay hidden until a step shows it.
		var tutorial = Child("TutorialLevel", canvas.transform, typeof(RectTransform));
		tutorial.SetActive(false);
		var steps = SettingsTutorialsAndToolsTests.Fill(tutorial.AddComponent<TutorialLevel>(), typeof(Pulsar), typeof(Button));
		steps.overlayMask.gameObject.SetActive(false);
		// The pointers' places, which the steps look up by name.
		steps.tutorialPointersPosHolders = new[] { "BEAM_1", "BEAM_2", "BEAM_3", "ANGER_STEP_3" }
			.Select(step => Child(step + "_pointer_locator", tutorial.transform, typeof(RectTransform)).GetComponent<RectTransform>()).ToList();
		tutorial.SetActive(true);
		World.Run(0.2f);
		return context;
	}

	/// <summary>The objective message slides in and out (the animation events), and gameplay starts.</summary>
	public static void StartGameplay()
	{
		var events = Object.FindObjectOfType<LevelUIAnimEvents>();
		events.AnimEventObjectiveMsgSlideInFinished();
		World.Run(3.2f);
		events.AnimEventObjectiveMsgSlideOutFinished();
		World.Run(0.1f);
	}

	/// <summary>The causes the level fails with, as they come.</summary>
	public static List<Game.LevelEndCause> Failures(GameContext context)
	{
		var failures = new List<Game.LevelEndCause>();
		context.Get<LevelFailed>().AddListener(failures.Add);
		return failures;
	}

	/// <summary>The hero is sent to a patron's seat (the tap) and walks there.</summary>
	public static Patron WalkToPatron(int index)
	{
		var patron = Game.game.allPatrons[index].GetComponent<Patron>();
		Game.game.hero.StartWalkingToSeat(patron.seat);
		World.Run(2);
		return patron;
	}

	/// <summary>Sets every field the scene would set and leaves empty: an object with the field's component (UI objects have an Image) in a holder of its own, art as placeholders.</summary>
	static T Fill<T>(T component) where T : Component
	{
		foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			var type = field.FieldType;
			if (field.IsDefined(typeof(HideInInspector)) || (field.GetValue(component) as Object) != null) continue;
			var holder = new Lazy<Transform>(() => Child(field.Name + " Holder", component.transform, typeof(RectTransform)).transform);
			if (type == typeof(GameObject)) field.SetValue(component, Child(field.Name, holder.Value, typeof(Image)));
			else if (type == typeof(Sprite)) field.SetValue(component, Resources.Load<Sprite>(field.Name));
			else if (type == typeof(Sprite[])) field.SetValue(component, Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>(field.Name + i)).ToArray());
			else if (typeof(Component).IsAssignableFrom(type) && (type.Assembly != typeof(Game).Assembly || type == typeof(LevelProgressController) || type == typeof(LevelObjectiveController)))
			{
				var child = Child(field.Name, holder.Value, typeof(RectTransform));
				var value = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
				field.SetValue(component, value);
				if (type.Assembly == typeof(Game).Assembly) typeof(LevelScene).GetMethod(nameof(Fill), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type).Invoke(null, new object[] { value });
			}
		}
		return component;
	}

	static GameObject Child(string name, Transform parent, Type component)
	{
		var child = new GameObject(name, typeof(RectTransform));
		child.transform.SetParent(parent, false);
		if (component != typeof(RectTransform)) child.AddComponent(component);
		return child;
	}
}
