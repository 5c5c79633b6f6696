/*
 * Plays a sequence of story frames on two alternating image holders, even frame indices on the
 * first and odd on the second, then fades a black screen and closes the modal. Signals drive each
 * frame: the started signal sets the sprite and plays the in animation, and the in-finished signal
 * starts a timed wait through the updater delegate run from Update. After a fade, the out
 * animation advances nextFrame and raises the started signal again. Finishing by running out of
 * frames, skipping, back press or disabling dispatches the out-finished signal with isFinishStory
 * set, which fades the screen, closes the view and resets every field for the next showing.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalStoryIntro : BaseModalView, IBackButtonListener
{
	public List <Sprite> frames;

	public List<Image> frameHolder;

	/// <summary>
	/// Cached from frames in Awake and again in ResetParametars; isNextFrame compares nextFrame
	/// against it.
	/// </summary>
	private int numberOfFrames = 0;

	private int nextFrame = 0;

	private bool isFinishStory = false;

	private bool isStartedStory = false;

	private bool skipIsClicked = false;

	public List<Animator> animateHolder;

	/// <summary>
	/// Update invokes this delegate each frame; the timed wait is added to and removed from it
	/// instead of being checked with a flag.
	/// </summary>
	private delegate void Updater();

	private Updater updater;

	/// <summary>
	/// Seconds accumulated by WaitForNextScrean toward waitTime.
	/// </summary>
	private float i = 0.0f;

	private float waitTime = 2.25f;

	private bool ignoreTimeScale = true;

	[Inject] 
	public StoryIntroModalStarted storyIntroModalStarted { get; set;}
	
	[Inject] 
	public StoryIntroAnimationInFinished storyIntroAnimationInFinished { get; set;}
	
	[Inject] 
	public StoryIntroAnimationOutFinished storyIntroAnimationOutFinished { get; set;}

	[Inject] 
	public SoundManager soundManager { get; set; }

	protected override void Awake()
	{
		base.Awake(); 
		storyIntroModalStarted.AddListener(OnStartStoryIntro);
		storyIntroAnimationInFinished.AddListener(OnAnimationInStoryIntro);
		storyIntroAnimationOutFinished.AddListener(OnAnimationOutStoryIntro);

		numberOfFrames = frames.Count;
	}

	protected override void Start()
	{
		base.Start();
		// IdleFun stays subscribed so updater is never null and Update can call it without a
		// check, even after WaitForNextScrean is removed.
		updater += IdleFun;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		storyIntroModalStarted.RemoveListener(OnStartStoryIntro);
		storyIntroAnimationInFinished.RemoveListener(OnAnimationInStoryIntro);
		storyIntroAnimationOutFinished.RemoveListener(OnAnimationOutStoryIntro);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Disabling mid-story runs the finish path, so the fade, close and reset still happen.
		if (isStartedStory)
		{
			SkipAndFinishStory();
		}
	}

	public void SubscribeToBackButtonEvent()
	{
		
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
		
	}

	public bool HandleBackButtonPress()
	{
		// Unlike SkipAndFinishStory, this sets the flags and dispatches without checking
		// skipIsClicked, so it dispatches even if a finish is already under way.
		updater -= WaitForNextScrean;
		skipIsClicked = true;
		isFinishStory = true;
		storyIntroAnimationOutFinished.Dispatch();
		return true;
	}
	
	public void OnSkipButtonClick()
	{
		soundManager.PlaySound( CustomSoundMapping.Map.MenuTap, SoundLayer.Main );
		SkipAndFinishStory();
	}
	
	public void BLAblaOPET()
	{
		storyIntroModalStarted.Dispatch();
	}
	
	private void Update()
	{
		updater();
	}

	private void OnStartStoryIntro()
	{
		PlayFrame(GetAnimateHolder(nextFrame));	
	}
	
	private void OnAnimationInStoryIntro()
	{
		// The timed wait is added only while a frame remains; isStartedStory marks a story in
		// progress for OnDisable.
		if (isNextFrame())
		{
			isStartedStory = true;
			updater += WaitForNextScrean;
		}
	}
	
	private void OnAnimationOutStoryIntro()
	{
		if (isFinishStory)
		{   	
			updater -= WaitForNextScrean;
			FadeOutBlackScreen();
		}
		else
		{
			// When the story continues, the holder matching the new nextFrame parity is brought
			// back to full opacity after its earlier fade.
			if (nextFrame % 2 == 0)
			{
				frameHolder[0].CrossFadeAlpha(1f, 0.1f, ignoreTimeScale);
			}
			else
			{
				frameHolder[1].CrossFadeAlpha(1f, 0.1f, ignoreTimeScale);
			}
		}
	}
	
	private void PlayFrame (Animator panel)
	{
		if (isNextFrame())
		{
			if (panel != null)
			{
				panel.SetTrigger("AnimationIn");
			}
		}
	}
	
	private void WaitForNextScrean()
	{
		// At 60 frames per second deltaTime is about 0.0167, so the wait reaches 2.25 seconds
		// after roughly 135 frames; the handler removes itself, so it fires once per frame shown.
		if ( i >= waitTime ) 
		{
			updater -= WaitForNextScrean;
			i = 0f;
			
			if (isNextFrame())
			{
				FadeOutFrameImageScreen ();
			}
		}
		// This also runs on the frame that resets i, so the next wait starts one frame's deltaTime
		// ahead.
		i += Time.deltaTime;
	}
	
	/// <summary>
	/// Besides returning the holder's Animator, this assigns frames[index] to that holder's sprite
	/// and caches the Animator on first use.
	/// </summary>
	private Animator GetAnimateHolder(int index)
	{
		Animator animator = null;
		if (index % 2 == 0)
		{
			if(animateHolder [0] == null)
			{
				animateHolder [0] = frameHolder [0].GetComponent<Animator>();
			}
			frameHolder [0].sprite = frames[index];
			animator = animateHolder [0]; 
		}
		else
		{
			if(animateHolder [1] == null)
			{
				animateHolder [1] = frameHolder [1].GetComponent<Animator>();
			}
			frameHolder [1].sprite = frames[index];
			animator = animateHolder [1]; 
		}
		return animator;
	}

	private bool isNextFrame()
	{
		bool isTrue = true;

		// With 4 frames, nextFrame values 0 to 3 give true and 4 gives false.
		if (nextFrame > (numberOfFrames - 1))
		{
			isTrue = false;
		}

		return isTrue;
	}
	
	private void FadeOutFrameImageScreen(int indexLoc = 0)
	{
		indexLoc = nextFrame;
		if (indexLoc % 2 == 0)
		{
			frameHolder[0].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale);
			// Started by name so ResetParametars can stop it by name; its 0.5 second wait matches
			// the fade.
			StartCoroutine("waitToFadeOut1");
		}
		else
		{			
			frameHolder[1].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale);
			StartCoroutine("waitToFadeOut2");
		}
	}
	
	private System.Collections.IEnumerator waitToFadeOut1()
	{
		yield return new WaitForSeconds(.500f);
		GetOutImage ();
		
	}
	
	private System.Collections.IEnumerator waitToFadeOut2()
	{
		yield return new WaitForSeconds(.500f);
		GetOutImage ();
	}
	
	private void GetOutImage()
	{
		// The out animation is triggered on the current frame's holder before nextFrame advances;
		// then either the next frame starts or the story finishes.
		GetAnimateHolder(nextFrame).SetTrigger("AnimationOut");
		nextFrame ++;
		if (isNextFrame())
		{
			storyIntroModalStarted.Dispatch (); 
		}
		else
		{
			SkipAndFinishStory();
		}
	}

	private void FadeOutBlackScreen()
	{
		Image img = gameObject.GetComponent<Image>();
		img.CrossFadeAlpha(0f, 2.5f, ignoreTimeScale);
		// The modal closes after 1 second, while the 2.5 second fade is still running.
		StartCoroutine("waitToFadeBlackOut");
	}


	private System.Collections.IEnumerator waitToFadeBlackOut()
	{
		yield return new WaitForSeconds(1f);
		gameObject.GetComponent<AppModalView>().Close();
		ResetParametars ();
	}

	private void SkipAndFinishStory()
	{
		// skipIsClicked stops repeated skips from dispatching the finish signal twice;
		// ResetParametars clears it.
		if (!skipIsClicked)
		{
			skipIsClicked = true;
			isFinishStory = true;
			storyIntroAnimationOutFinished.Dispatch();
		}
	}

	private void ResetParametars()
	{
		skipIsClicked = false;
		StopCoroutine("waitToFadeOut1");
		StopCoroutine("waitToFadeOut2");
		StopCoroutine("waitToFadeBlackOut");
		numberOfFrames = frames.Count;
		nextFrame = 0;
		updater -= WaitForNextScrean;
		isStartedStory = false;
		isFinishStory = false;
		// The first holder is rewound to its in animation and the second to its out animation, and
		// all images return to full opacity, so the next showing starts from frame 0.
		animateHolder [0].Play ("AnimationIn", -1, 0.0f);
		animateHolder [1].Play ("AnimationOut", -1, 0.0f);
		frameHolder [0].CrossFadeAlpha(1f, (0.010f), ignoreTimeScale);
		frameHolder [1].CrossFadeAlpha(1f, (0.010f), ignoreTimeScale);
		Image img = gameObject.GetComponent<Image>();
		img.CrossFadeAlpha(1f, (0.010f), ignoreTimeScale);
	}

	private void IdleFun()
	{ 
		//do nothing
	}
}
