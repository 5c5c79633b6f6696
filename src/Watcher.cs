using UnityEngine;
using TabTale;

/// <summary>
/// Root component of a watcher or principal prefab. It only animates the character: its child
/// WatcherBeam decides when to warn, watch, dance or be distracted, calls the matching method here
/// and then waits for the animator states it expects ("Idle", "IdleToWatching", "Watching",
/// "WatchingToIdle", "Tail Idle", "Hidden").
/// The animator is driven with these parameters:
/// bools "warning", "watching", "distracted" and "dancing", which hold while the state lasts, and
/// triggers "go_outside", "win", "fail" and "reset" for one-off moves.
/// </summary>
public class Watcher : GameView
{
	/// <summary>
	/// The beam that sweeps for this watcher. If the prefab leaves it empty, the first WatcherBeam
	/// among the children is used.
	/// </summary>
	public WatcherBeam watcherBeam;

	/// <summary>
	/// The character's animator. If the prefab leaves it empty, the root's own animator is used, or
	/// else the first animator in the children that is not part of the beam (the beam's warning
	/// bubble has an animator of its own).
	/// </summary>
	public Animator animator;

	[Inject] public SoundManager soundManager { get; set; }

	private static readonly int warningHash = Animator.StringToHash("warning");
	private static readonly int watchingHash = Animator.StringToHash("watching");
	private static readonly int distractedHash = Animator.StringToHash("distracted");
	private static readonly int dancingHash = Animator.StringToHash("dancing");
	private static readonly int goOutsideHash = Animator.StringToHash("go_outside");
	private static readonly int winHash = Animator.StringToHash("win");
	private static readonly int failHash = Animator.StringToHash("fail");
	private static readonly int resetHash = Animator.StringToHash("reset");

	private bool _isWarning;
	private bool _isWatching;
	private bool _isDistracted;
	private bool _isDancing;

	/// <summary>
	/// The principal is the watcher whose beam has no warning bubble; WatcherBeam.Init uses the same
	/// rule. Its warning is the character itself coming in through the door.
	/// </summary>
	public bool IsPrincipal
	{
		get { return watcherBeam != null && (watcherBeam.isPrincipal || watcherBeam.warningAnimator == null); }
	}

	protected override void Awake()
	{
		// The references are filled before the injection, because Game reads watcherBeam right
		// after instantiating the prefab and WatcherBeam.Start reads the animator.
		FindReferences();
		base.Awake();
	}

	private void FindReferences()
	{
		if (watcherBeam == null)
		{
			watcherBeam = GetComponentInChildren<WatcherBeam>(true);
		}

		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}

		if (animator == null)
		{
			foreach (Animator candidate in GetComponentsInChildren<Animator>(true))
			{
				if (watcherBeam == null || !candidate.transform.IsChildOf(watcherBeam.transform))
				{
					animator = candidate;
					break;
				}
			}
		}

		if (animator == null)
		{
			Debug.LogError("Watcher " + name + " has no Animator");
		}
	}

	public bool isWatching()
	{
		return _isWatching;
	}

	/// <summary>
	/// Turns towards the room (Idle, IdleToWatching, Watching) before the beam spreads.
	/// </summary>
	public void StartWatching()
	{
		_isWatching = true;
		SetBool(watchingHash, true);
	}

	/// <summary>
	/// Turns back to idle (Watching, WatchingToIdle, Idle). The principal leaves the room instead
	/// and ends in "Hidden".
	/// </summary>
	public void StopWatching()
	{
		_isWatching = false;
		SetBool(watchingHash, false);
	}

	/// <summary>
	/// Only the principal warns with its own body: it comes in through the opened door and waits in
	/// "Tail Idle" until EndWarning. Its entry sound is stopped by the beam once the warning ends.
	/// </summary>
	public void StartWarning()
	{
		_isWarning = true;
		SetBool(warningHash, true);

		if (soundManager != null)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.NermalEnter, SoundLayer.Main);
		}
	}

	/// <summary>
	/// Ends the principal's warning and makes it watch. The beam waits for "Watching" next and later
	/// calls StopWatching through isWatching, so the watching flag must be set here.
	/// </summary>
	public void EndWarning()
	{
		_isWarning = false;
		SetBool(warningHash, false);
		StartWatching();
	}

	/// <summary>
	/// The friend power-up has arrived: the watcher plays with it until EndDistraction. The beam
	/// waits for a state tagged "Idle" after EndDistraction.
	/// </summary>
	public void Distract()
	{
		_isDistracted = true;
		_isWatching = false;
		SetBool(watchingHash, false);
		SetBool(distractedHash, true);
	}

	public void EndDistraction()
	{
		_isDistracted = false;
		SetBool(distractedHash, false);
	}

	public void StartDancing()
	{
		_isDancing = true;
		SetBool(dancingHash, true);
	}

	public void EndDancing()
	{
		_isDancing = false;
		SetBool(dancingHash, false);
	}

	/// <summary>
	/// Sent to every watcher when the friend or the dance power starts; only the principal reacts.
	/// If it is in the room (warning or watching) it leaves through the door at once and ends in
	/// "Hidden", which is the state its beam waits for before closing the door.
	/// </summary>
	public void HeadmasterGoOutside()
	{
		if (!IsPrincipal)
		{
			return;
		}

		if (!_isWarning && !_isWatching)
		{
			return;
		}

		if (_isWarning && soundManager != null)
		{
			soundManager.StopSound(CustomSoundMapping.Map.NermalEnter, SoundLayer.Main);
		}

		_isWarning = false;
		_isWatching = false;
		SetBool(warningHash, false);
		SetBool(watchingHash, false);
		SetTrigger(goOutsideHash);
	}

	/// <summary>
	/// After a successful revive: every flag and parameter is cleared and "reset" sends the
	/// watcher back to "Idle" (the principal to "Hidden").
	/// </summary>
	public void ResetWatcher()
	{
		if (_isWarning && soundManager != null)
		{
			soundManager.StopSound(CustomSoundMapping.Map.NermalEnter, SoundLayer.Main);
		}

		ClearStates();

		if (animator != null)
		{
			animator.ResetTrigger(goOutsideHash);
			animator.ResetTrigger(winHash);
			animator.ResetTrigger(failHash);
		}

		SetTrigger(resetHash);
	}

	/// <summary>
	/// The level failed (not by timeout): the watcher celebrates. The flags are left as they are,
	/// so a revive (ResetWatcher) clears them together with the animator.
	/// </summary>
	public void StartFailAnimation()
	{
		SetTrigger(failHash);
	}

	/// <summary>
	/// The hero won the level: the watcher is disappointed.
	/// </summary>
	public void StartWinAnimation()
	{
		SetTrigger(winHash);
	}

	private void ClearStates()
	{
		_isWarning = false;
		_isWatching = false;
		_isDistracted = false;
		_isDancing = false;

		SetBool(warningHash, false);
		SetBool(watchingHash, false);
		SetBool(distractedHash, false);
		SetBool(dancingHash, false);
	}

	private void SetBool(int id, bool value)
	{
		if (animator != null)
		{
			animator.SetBool(id, value);
		}
	}

	private void SetTrigger(int id)
	{
		if (animator != null)
		{
			animator.SetTrigger(id);
		}
	}
}
