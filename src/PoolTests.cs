/*
 * On Start, tests the injected object pool. It registers three prefabs, fetched from GameStorage
 * by key, with one instance each, then allocates one and releases it. Before and after, it logs
 * IsInPool by object and by name, along with the instance's active state.
 */
using UnityEngine;
using TabTale;

public class PoolTests : GameView
{
	[Inject]
	public ObjectPool ObjectPool { get; set; }

	[Inject]
	public GameStorage GameStorage { get; set; }

	protected override void Start()
	{
		base.Start();

		ObjectPool.AddToPool(GameStorage.Get("UI_Item_Character"), 1);
		ObjectPool.AddToPool(GameStorage.Get("UI_Item_Coins"), 1);
		ObjectPool.AddToPool(GameStorage.Get("UI_Item_RemoveAds"), 1);

		if(ObjectPool.IsInPool(GameStorage.Get("UI_Item_Character")))
		{
			Debug.Log("In pool: UI_Item_Character");
		}
		
		GameObject goCharacter = ObjectPool.Allocate(GameStorage.Get("UI_Item_Character"));

		if (ObjectPool.IsInPool(GameStorage.Get("UI_Item_Character")))
		{
			Debug.Log("In pool [gameObject]: UI_Item_Character");
		}
		if (ObjectPool.IsInPool("UI_Item_Character"))
		{
			Debug.Log("In pool [string]: UI_Item_Character");
		}

		// Logging activeInHierarchy on both sides of Release shows whether releasing deactivates
		// the instance.
		Debug.Log(goCharacter.activeInHierarchy);
		ObjectPool.Release(goCharacter);
		Debug.Log(goCharacter.activeInHierarchy);

		if (ObjectPool.IsInPool(GameStorage.Get("UI_Item_Character")))
		{
			Debug.Log("In pool [gameObject]: UI_Item_Character");
		}
		if (ObjectPool.IsInPool("UI_Item_Character"))
		{
			Debug.Log("In pool [string]: UI_Item_Character");
		}
	}
}
