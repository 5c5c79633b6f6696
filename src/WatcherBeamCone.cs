using UnityEngine;

/// <summary>
/// The cone of a watcher's beam. The engine reports no trigger contacts, so the cone tests the hero
/// itself: every frame while beamActive is set (and the cone is shown) it checks whether the hero
/// stands inside the lit area and, if so, tells the hero it was hit. The hero ignores hits while it
/// is immune (safe seat, safe zone, invisibility) or no longer playing, so the test simply repeats
/// each frame.
///
/// The lit area is measured in the xy plane (depth is ignored), from the cone's apex A (this
/// transform's position) to the tip T (the spotlight's position), with the tip radius
/// r = tipRadius * |spotlight world scale x|:
///  - the cone itself: a point P whose projection on A-T falls at the fraction t (0..1) of the
///    way from A to T, and whose distance from that line is at most r * t (a triangle with its
///    point at the watcher and its base across the spotlight);
///  - the spotlight: a disc of radius r around T.
/// A closed beam (zero width) hits nothing.
/// </summary>
public class WatcherBeamCone : MonoBehaviour
{
	/// <summary>
	/// Set by WatcherBeam while the beam is spreading or open, cleared when it closes.
	/// </summary>
	[HideInInspector] public bool beamActive;

	/// <summary>
	/// Radius of the spotlight, in world units, at a spotlight scale of 1. WatcherBeam gives the
	/// spotlight its width parameter as x scale (0.3 by default), so the default lights a disc of
	/// 1.5 units around the tip.
	/// </summary>
	[SerializeField] private float tipRadius = 5f;

	private WatcherBeam _owner;
	private WatcherBeamConeAndSpotlight _pair;

	/// <summary>
	/// The beam this cone belongs to; its isPrincipal tells the hero who caught it.
	/// </summary>
	private WatcherBeam Owner
	{
		get
		{
			if (_owner == null)
			{
				_owner = GetComponentInParent<WatcherBeam>();
			}
			return _owner;
		}
	}

	private Transform Spotlight
	{
		get
		{
			if (_pair == null)
			{
				_pair = GetComponentInParent<WatcherBeamConeAndSpotlight>();
			}
			return _pair != null ? _pair.spotlight : null;
		}
	}

	void Update()
	{
		if (!beamActive)
		{
			return;
		}

		Game game = Game.game;
		if (game == null || game.hero == null)
		{
			return;
		}

		if (Contains(game.hero.transform.position))
		{
			WatcherBeam owner = Owner;
			game.hero.ReactToBeamHit(owner != null && owner.isPrincipal);
		}
	}

	/// <summary>
	/// Whether a world position lies in the lit area described above.
	/// </summary>
	public bool Contains(Vector3 worldPosition)
	{
		Transform spotlight = Spotlight;
		if (spotlight == null)
		{
			return false;
		}

		float radius = tipRadius * Mathf.Abs(spotlight.lossyScale.x);
		if (radius <= 0.0001f)
		{
			return false;
		}

		Vector2 apex = (Vector2)transform.position;
		Vector2 tip = (Vector2)spotlight.position;
		Vector2 point = (Vector2)worldPosition;

		if ((point - tip).sqrMagnitude <= radius * radius)
		{
			return true;
		}

		Vector2 axis = tip - apex;
		float length = axis.magnitude;
		if (length <= 0.0001f)
		{
			return false;
		}

		Vector2 direction = axis / length;
		Vector2 offset = point - apex;
		float along = Vector2.Dot(offset, direction);
		if (along < 0.0f || along > length)
		{
			return false;
		}

		float across = Mathf.Abs(offset.x * direction.y - offset.y * direction.x);
		return across <= radius * (along / length);
	}
}
