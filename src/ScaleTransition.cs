using System;
using UnityEngine;

/// <summary>
/// Shows a window by growing it from nothing to its full size, and hides it by shrinking it away.
/// </summary>
public class ScaleTransition : BaseTransition
{
	public float duration = 0.25f;
	public GoEaseType easeType = GoEaseType.QuadInOut;

	public override void Initialize()
	{
	}

	public override void Show(BaseWindow t, Action<AbstractGoTween> onComplete)
	{
		t.Alpha = 1;
		t.transform.localScale = Vector3.zero;
		Scale(t.transform, Vector3.one, onComplete);
	}

	public override void Hide(BaseWindow t, Action<AbstractGoTween> onComplete)
	{
		Scale(t.transform, Vector3.zero, onComplete);
	}

	public override void Show(BaseWindow t, Action onComplete)
	{
		Show(t, tween => { if (onComplete != null) onComplete(); });
	}

	public override void Hide(BaseWindow t, Action onComplete)
	{
		Hide(t, tween => { if (onComplete != null) onComplete(); });
	}

	private void Scale(Transform target, Vector3 to, Action<AbstractGoTween> onComplete)
	{
		Go.to(target, duration, new GoTweenConfig().scale(to).setEaseType(easeType).onComplete(onComplete));
	}
}
