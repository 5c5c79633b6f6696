/*
 * Keeps a birds ambience AudioSource in step with the Main sound layer's mute state whenever the
 * view is enabled. It exposes the first instance to wake as the static Instance, so other code can
 * play or stop the sound.
 */
using TabTale;
using UnityEngine;

public class BirdsController : GameView
{
	[Inject]
	public SoundManager SoundManager { get; set; }

	public static BirdsController Instance;
	public AudioSource BirdsSound;

	protected override void Awake()
	{
		base.Awake();

		// Later instances leave Instance pointing at the first one.
		if(Instance == null)
		{
			Instance = this;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (SoundManager.IsLayerMuted(SoundLayer.Main))
		{
			BirdsSound.Stop();
		}
		else
		{
			BirdsSound.Play();
		}
	}
	
	public void PlaySound()
	{
		if (BirdsSound != null)
		{
			BirdsSound.Play();
		}
	}

	public void StopSound()
	{
		if (BirdsSound != null)
		{
			BirdsSound.Stop();
		}
	}
}
