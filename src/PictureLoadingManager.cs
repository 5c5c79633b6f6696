/*
 * Downloads a list of image URLs through coroutines on the injected routine runner, and only while
 * logged in. It reports each result as a sprite together with the URL's list index. All downloads
 * start together and results can arrive in any order, so callers match them by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;

public class PictureLoadingManager 
{
	public delegate void CallbackEventHandler(Sprite sprite, int index);

	[Inject]
	public RemoteImageService remoteImageService { get; set; }

	[Inject]
	public ISocialNetworkService socialNetwork { get; set; }

	[Inject]
	public IRoutineRunner routineRunner { get; set; }

	public void LoadImages(List<string> urls, CallbackEventHandler loadingFinishedCallback)
	{
		if ( socialNetwork.IsLoggedIn )
		{
			for(int i = 0; i < urls.Count; i++)
			{
				routineRunner.StartCoroutine(LoadImage(urls[i], i, loadingFinishedCallback) );
			}
		}
	}

	IEnumerator LoadImage(string photoUrl, int index, CallbackEventHandler loadingFinishedCallback)
	{
		Sprite loadedSprite = null;
		
		// A null or empty URL produces no callback, so the image at that index is left unchanged.
		if (!string.IsNullOrEmpty(photoUrl))
		{
			WWW www = remoteImageService.getCachedWWW(photoUrl);
			yield return www;

			if (www != null && string.IsNullOrEmpty(www.error))
			{
				Texture2D tex = www.texture;
				// The sprite covers the whole texture with its pivot at the center.
				loadedSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),new Vector2(0.5f,0.5f));
			}

			if( loadingFinishedCallback != null )
			{
				// May pass a null sprite when no request object was returned or the download failed.
				loadingFinishedCallback( loadedSprite, index );
			}
		}
	}
}
