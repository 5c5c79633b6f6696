/*
 * On enable, tilts this object to 25 degrees and plays a GoKit tween that swings Marker to -25
 * degrees and back each second without end. The tween is built once and only paused on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementAnimation : MonoBehaviour {

	public RectTransform Marker;

	private GoTweenConfig _animationConfig;

	private GoTween _tween;

	void OnEnable () {
		transform.rotation = Quaternion.Euler (new Vector3 (0,0,25));
		if (_animationConfig == null) {
			_animationConfig = new GoTweenConfig ()
					.rotation(Quaternion.Euler(new Vector3(0f, 0f, -25f)),false)
					.setIterations(-1, GoLoopType.PingPong)
					.setEaseType(GoEaseType.Linear);
		}
		if (_tween == null) {
			_tween = Go.to (Marker, 1f, _animationConfig);
		}
		_tween.play ();
	}

	void OnDisable () {
		_tween.pause ();
	}



}
