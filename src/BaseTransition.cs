/*
 * Abstract ScriptableObject contract for animating a BaseWindow in and out, each direction offered
 * with a tween-receiving or a parameterless completion callback.
 */
using System;
using UnityEngine;

public abstract class BaseTransition : ScriptableObject
{
	public abstract void Initialize();

	public abstract void Show(BaseWindow t, Action<AbstractGoTween> onComplete);

	public abstract void Hide(BaseWindow t, Action<AbstractGoTween> onComplete);

	public abstract void Show(BaseWindow t, Action onComplete);

	public abstract void Hide(BaseWindow t, Action onComplete);
}
