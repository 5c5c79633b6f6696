// The engine host's part, and no more: it loads the first scene, creates the root objects that scene
// holds (with the fields the scene sets on them), runs frames and lets the log print. With --tap it
// then presses the tap-to-play button.
using System;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

bool tap = args.Contains("--tap");

SceneManager.LoadScene("TapToPlay");
Engine.RunFrames(1);

// The context root comes first, so the scripts below find their context when they wake.
new GameObject("GameRoot").AddComponent<GameRoot>();
UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader")).name = "LevelLoader";

// The tap-to-play canvas: the loading bar and tip, the buttons and the age gate.
var canvas = UI("CanvasTapToPlay", null);
canvas.AddComponent<Canvas>();
var loader = canvas.AddComponent<StartingLoader>();
loader.loadingTip = UI("LoadingTip", canvas).AddComponent<Text>();
loader.loadingBar = UI("LoadingBar", canvas);
loader.loadingFill = UI("LoadingFill", loader.loadingBar).AddComponent<Image>();
loader.fbButton = UI("FbButton", canvas);
loader.soundButton = UI("SoundButton", canvas);
loader.soundButton.AddComponent<Button>();
UI("Icon", loader.soundButton).AddComponent<Image>();
loader.tapToPlayButton = UI("TapToPlayButton", canvas).AddComponent<Button>();
loader.watchIntroButton = UI("WatchIntroButton", canvas).AddComponent<Button>();
loader.loadingTip.gameObject.SetActive(false);
loader.loadingBar.SetActive(false);
loader.tapToPlayButton.gameObject.SetActive(false);
var ageGate = UI("UnderAgeScreen", canvas);
ageGate.SetActive(false);
ageGate.AddComponent<ModalUnderAgeScreenPopup>();
loader.underAgeScreen = ageGate;
loader.tapToPlayButton.onClick.AddListener(() => loader.OnClickHandlerLoadLevel("CorridorCT5"));
canvas.AddComponent<TapToPlayController>();

var kickOff = new GameObject("KickOff").AddComponent<KickOff>();
kickOff.BackButtonListener = Resources.Load<GameObject>("Prefabs/TapToPlayBackButtonListener");
new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();

// The loading bar fills in about five seconds of frames; then the tap-to-play button shows.
Engine.RunFrames(30 * 7);
Console.WriteLine("Tap-to-play button shown: " + loader.tapToPlayButton.gameObject.activeSelf);

if (tap)
{
	loader.tapToPlayButton.onClick.Invoke();
	Engine.RunFrames(30 * 3);
	Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
}

static GameObject UI(string name, GameObject parent)
{
	var go = new GameObject(name, typeof(RectTransform));
	if (parent != null) go.transform.SetParent(parent.transform, false);
	return go;
}
