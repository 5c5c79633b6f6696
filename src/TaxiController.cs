using TabTale;
using UnityEngine;

/// <summary>
/// A taxi of the corridor's street (pooled by CarsController). It plays and stops its own engine
/// sound; the source it got from the sound manager is kept, so stopping one taxi leaves the other
/// taxis' sounds alone.
/// </summary>
public class TaxiController : GameView
{
	[Inject] public SoundManager soundManager { get; set; }

	/// <summary>
	/// Whether the sound repeats until StopSound (the corridor also stops it when it closes).
	/// </summary>
	public bool LoopSound = true;

	private AudioSource _source;

	public bool IsPlayingSound
	{
		get
		{
			return _source != null && _source.isPlaying && _source.clip != null
				&& CustomSoundMapping.Map.TaxiSound.Contains(_source.clip.name);
		}
	}

	/// <summary>
	/// Starts the taxi sound. CarsController calls this on every taxi it ever spawned, so a taxi
	/// that is back in the pool (inactive) stays silent, and a taxi already playing is not
	/// started twice.
	/// </summary>
	public void PlaySound()
	{
		if (!gameObject.activeInHierarchy || soundManager == null || IsPlayingSound)
		{
			return;
		}

		_source = soundManager.PlaySound(CustomSoundMapping.Map.TaxiSound, SoundLayer.Main, LoopSound);
	}

	/// <summary>
	/// Stops this taxi's sound. The sound manager reuses its sources, so the source is only stopped
	/// while it still plays the taxi sound.
	/// </summary>
	public void StopSound()
	{
		if (IsPlayingSound)
		{
			_source.Stop();
		}

		_source = null;
	}

	/// <summary>
	/// A taxi released to the pool takes its sound with it.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		StopSound();
	}
}
