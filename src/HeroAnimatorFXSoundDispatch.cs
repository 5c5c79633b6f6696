/*
 * Plays hero sound effects on the Main layer through the injected sound manager, skipping a clip
 * that is still playing so repeated calls don't overlap it.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;


public class HeroAnimatorFXSoundDispatch : GameView
{
	[Inject]
	public  SoundManager    soundManager
	{ 
		get; 
		set; 
	}
	
	public void BroomingHero()
	{
		if (!soundManager.IsClipPlaying("HeroUseBroom", SoundLayer.Main))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.HeroUseBroom, SoundLayer.Main);	
		}		
	}

	public void CuttingHairHero()
	{
        Debug.Log("Cutting Hair Hero");
		// Only the first HeroCuttingHair entry is checked before the whole set is played.
		if (!soundManager.IsClipPlaying(CustomSoundMapping.Map.HeroCuttingHair[0], SoundLayer.Main))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.HeroCuttingHair, SoundLayer.Main);
		}
    }
    public void EndCuttingHairHero() { }

}
