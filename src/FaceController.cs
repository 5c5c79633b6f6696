/*
 * Drives a face animator. In Awake it replaces the controller with an override that maps the four
 * face states to the assigned clips, then a coroutine started in Start blinks at random gaps of 2
 * to 5 seconds. Blink, Happy and Angry fire their trigger only while layer 0 is in a state tagged
 * Idle, so a call made during another expression is dropped.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FaceController : MonoBehaviour
{
	private Animator _animator;

	public AnimationClip IdleClip;
	public AnimationClip BlinkClip;
	public AnimationClip HappyClip;
	public AnimationClip AngryClip;

	private Dictionary<string, int> _clips = new Dictionary<string, int>();

	private void Awake()
	{
		_animator = GetComponent<Animator>();

		SetAnimations();
	}

	private void Start()
	{
		StartCoroutine(StartBlinking());
	}

	private void SetAnimations()
	{
		// Records each clip's index by name; Dictionary.Add throws if two clips in the controller
		// share a name.
		for (int i = 0; i < _animator.runtimeAnimatorController.animationClips.Length; i++)
		{
			AnimationClip clip = _animator.runtimeAnimatorController.animationClips[i];
			_clips.Add(clip.name, i);
		}

		// The override wraps the current controller, so keys such as "FaceIdle" must match clip
		// names in it.
		AnimatorOverrideController overrideController = new AnimatorOverrideController();
		overrideController.runtimeAnimatorController = _animator.runtimeAnimatorController;


		overrideController["FaceIdle"] = IdleClip;
		overrideController["FaceBlink"] = BlinkClip;
		overrideController["FaceHappy"] = HappyClip;
		overrideController["FaceAngry"] = AngryClip;

		_animator.runtimeAnimatorController = overrideController;
	}


	public void Blink()
	{
		if (_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == false)
			return;

		_animator.SetTrigger(FaceAnimationId.Blink);
	}

	public void Happy()
	{
		if (_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == false)
			return;

		_animator.SetTrigger(FaceAnimationId.Happy);
	}

	public void Angry()
	{
		if (_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == false)
			return;

		_animator.SetTrigger(FaceAnimationId.Angry);
	}

	IEnumerator StartBlinking()
	{
		while (true)
		{
			// Loops for the object's lifetime; a blink that comes due outside Idle is skipped
			// rather than queued.
			yield return new WaitForSeconds(RandomNumber());
			Blink();
		}
	}

	private float RandomNumber()
	{
		return UnityEngine.Random.Range(2f, 5f);
	}
}
