/*
 * Moves a UI layer horizontally with Target for a parallax effect. Each frame, while Target is
 * active, the layer's anchored x follows Target's scaled x and its y stays unchanged.
 */
using UnityEngine;

public class TestLayerController : MonoBehaviour
{
	RectTransform _layer;
	public RectTransform Target;
	[Range(0.1f, 10f)]
	public float SpeedFactor;

	// Use this for initialization
	void Awake ()
	{
		_layer = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if (Target != null && Target.gameObject.activeInHierarchy)
		{
			Vector2 pos = new Vector2();
			// For example, a target x of 200 with SpeedFactor 0.5 puts the layer at x 100.
			pos.x = Target.anchoredPosition.x * SpeedFactor;
			pos.y = _layer.anchoredPosition.y;
			_layer.anchoredPosition = pos;
		}
	}
}
