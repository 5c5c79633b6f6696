/*
 * Button handlers: one sends a tap-to-play analytics event and loads the corridor, at most once
 * per enable, and the other plays the intro video.
 */
using UnityEngine;

public class GameRestart : MonoBehaviour {

	private bool _loadLevelAllowed = true;

	// Use this for initialization
	void Start () {
		_loadLevelAllowed = true;
		Time.timeScale = 1;
	}

    void OnEnable()
    {
        _loadLevelAllowed = true;
    }

	public void OnClickHandlerLoadLevel (string sceneName)
    {
        Debug.Log("OnClickHandler 1 " + _loadLevelAllowed);

        // The flag is cleared before the analytics call and the load, so repeated taps are ignored
        // until Start or OnEnable sets it again.
        if (!_loadLevelAllowed)
            return;

        Debug.Log("OnClickHandler 2 " + _loadLevelAllowed);

        _loadLevelAllowed = false;
        
        Debug.Log("OnClickHandler 3 " + _loadLevelAllowed);

        LevelLoader.Loader.analytics.TapToPlayCompleteEvent();
        
        Debug.Log("OnClickHandler 4 " + _loadLevelAllowed);

        LevelLoader.LoadCorridor();
	}

	public void OnClickHandlerPlayVideo ()
    {
        LevelLoader.Loader.PlayIntroVideo();
	}
}
