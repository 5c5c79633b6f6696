using UnityEngine;

/// <summary>
/// The visual pair of one beam type (normal or alert): the cone that grows from the watcher and the
/// spotlight at its tip. WatcherBeam scales the cone (x is the width, y the length), moves the
/// spotlight to the tip, gives it the same width and turns the cone's hit test on and off through
/// cone.beamActive.
/// </summary>
public class WatcherBeamConeAndSpotlight : MonoBehaviour
{
	public WatcherBeamCone cone;

	/// <summary>
	/// The spotlight at the tip of the cone. If the prefab leaves it empty, the first child that
	/// neither is nor holds the cone is used.
	/// </summary>
	public Transform spotlight;

	void Awake()
	{
		if (cone == null)
		{
			cone = GetComponentInChildren<WatcherBeamCone>(true);
		}

		if (spotlight == null)
		{
			foreach (Transform child in transform)
			{
				if (cone == null || !cone.transform.IsChildOf(child))
				{
					spotlight = child;
					break;
				}
			}
		}

		if (cone == null || spotlight == null)
		{
			Debug.LogError("WatcherBeamConeAndSpotlight " + name + " needs a cone and a spotlight");
		}
	}
}
