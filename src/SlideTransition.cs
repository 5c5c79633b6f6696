/*
 * Slides a window's RectTransform between the anchored position zero and offset with a GoKit
 * tween. Show first snaps the window to offset and makes it fully opaque; Hide only tweens it back
 * out. The Action overloads wrap the tween callback and skip a null callback.
 */
using System;
using GeosGoKitExtension;
using UnityEngine;

/// <summary>
/// Shows a popup by sliding it in from offset to its place, and hides it by sliding it back out.
/// </summary>
public class SlideTransition : BaseTransition
{
	public float duration = 0.3f;
	public GoEaseType easeType = GoEaseType.QuadInOut;
	/// <summary>
	/// The default starts 2000 units below the window's place, so the window rises in from below.
	/// </summary>
	public Vector2 offset = new Vector2(0f, -2000f);

	public override void Initialize()
	{
	}

	public override void Show(BaseWindow t, Action<AbstractGoTween> onComplete)
	{
		var rect = (RectTransform)t.transform;
		t.Alpha = 1;
		rect.anchoredPosition = offset;
		Slide(rect, Vector2.zero, onComplete);
	}

	public override void Hide(BaseWindow t, Action<AbstractGoTween> onComplete)
	{
		Slide((RectTransform)t.transform, offset, onComplete);
	}

	public override void Show(BaseWindow t, Action onComplete)
	{
		Show(t, tween => { if (onComplete != null) onComplete(); });
	}

	public override void Hide(BaseWindow t, Action onComplete)
	{
		Hide(t, tween => { if (onComplete != null) onComplete(); });
	}

	private void Slide(RectTransform rect, Vector2 to, Action<AbstractGoTween> onComplete)
	{
		Go.to(rect, duration, new GoTweenConfig().anchoredPosition(to).setEaseType(easeType).onComplete(onComplete));
	}
}
