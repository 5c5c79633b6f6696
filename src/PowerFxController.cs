using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effect a power-up plays when its power starts (Powerup.FxPlay; the time freeze uses it).
/// The manager hides the picked-up pickup before the power starts, so effects that sit under the
/// hidden pickup are lifted to the pickup's parent, at the same place, for fxDuration seconds and
/// then put back, stopped, under the pickup, which is reused for later spawns.
/// </summary>
public class PowerFxController : MonoBehaviour
{
	/// <summary>
	/// The particle systems played. If the prefab leaves the list empty, every particle system under
	/// this object is used.
	/// </summary>
	public List<ParticleSystem> particles = new List<ParticleSystem>();

	/// <summary>
	/// Seconds the effect stays out before it is stopped and put back.
	/// </summary>
	public float fxDuration = 2f;

	/// <summary>
	/// Goes from 0 to 1 over fxDuration while the effect plays (a tween drives it, so it runs even
	/// though this object is hidden).
	/// </summary>
	public float FxProgress { get; set; }

	private class LiftedFx
	{
		public Transform fx;
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;
		public bool wasActive;
	}

	private readonly List<LiftedFx> _lifted = new List<LiftedFx>();
	private GoTween _timer;

	void Awake()
	{
		if (particles.Count == 0)
		{
			particles.AddRange(GetComponentsInChildren<ParticleSystem>(true));
		}
	}

	/// <summary>
	/// Plays every effect from its start. A call while the effect still plays starts it over.
	/// </summary>
	public void Play()
	{
		PutBack();

		foreach (ParticleSystem ps in particles)
		{
			if (ps == null)
			{
				continue;
			}

			// A system on the pickup itself can only show while the pickup does; switching it on
			// would show the hidden pickup again.
			if (ps.gameObject == gameObject)
			{
				ps.Clear(false);
				ps.Play(false);
				continue;
			}

			if (!ps.gameObject.activeSelf)
			{
				Remember(ps.transform);
				ps.gameObject.SetActive(true);
			}

			if (!ps.gameObject.activeInHierarchy && ps.transform.IsChildOf(transform))
			{
				Lift(ps.transform);
			}

			ps.Clear(false);
			ps.Play(false);
		}

		FxProgress = 0f;
		_timer = Go.to(this, fxDuration, new GoTweenConfig().floatProp("FxProgress", 1f));
		_timer.setOnCompleteHandler(t =>
		{
			_timer = null;
			PutBack();
		});
	}

	private LiftedFx Remember(Transform fx)
	{
		foreach (LiftedFx entry in _lifted)
		{
			if (entry.fx == fx)
			{
				return entry;
			}
		}

		LiftedFx lifted = new LiftedFx
		{
			fx = fx,
			parent = fx.parent,
			localPosition = fx.localPosition,
			localRotation = fx.localRotation,
			localScale = fx.localScale,
			wasActive = fx.gameObject.activeSelf
		};
		_lifted.Add(lifted);
		return lifted;
	}

	/// <summary>
	/// Moves the topmost hidden part of the effect's branch (the child of this object it hangs
	/// under) to this object's parent, keeping its place on screen.
	/// </summary>
	private void Lift(Transform fx)
	{
		Transform branch = fx;
		while (branch.parent != null && branch.parent != transform)
		{
			branch = branch.parent;
		}

		if (branch.parent != transform)
		{
			return;
		}

		Remember(branch);
		branch.SetParent(transform.parent, true);
		if (!branch.gameObject.activeSelf)
		{
			branch.gameObject.SetActive(true);
		}
	}

	private void PutBack()
	{
		if (_timer != null)
		{
			_timer.destroy();
			_timer = null;
		}

		foreach (ParticleSystem ps in particles)
		{
			if (ps != null)
			{
				ps.Stop(false);
			}
		}

		// Restored in reverse so a branch goes back under the pickup before the objects in it are
		// switched back off.
		for (int i = _lifted.Count - 1; i >= 0; i--)
		{
			LiftedFx entry = _lifted[i];
			if (entry.fx == null)
			{
				continue;
			}

			if (entry.fx.parent != entry.parent)
			{
				entry.fx.SetParent(entry.parent, false);
				entry.fx.localPosition = entry.localPosition;
				entry.fx.localRotation = entry.localRotation;
				entry.fx.localScale = entry.localScale;
			}

			if (entry.fx.gameObject.activeSelf != entry.wasActive)
			{
				entry.fx.gameObject.SetActive(entry.wasActive);
			}
		}

		_lifted.Clear();
		FxProgress = 0f;
	}

	void OnDestroy()
	{
		if (_timer != null)
		{
			_timer.destroy();
			_timer = null;
		}

		// A lifted effect no longer hangs under this object, so it would outlive the pickup.
		foreach (LiftedFx entry in _lifted)
		{
			if (entry.fx != null && !entry.fx.IsChildOf(transform))
			{
				Destroy(entry.fx.gameObject);
			}
		}
		_lifted.Clear();
	}
}
