/*
 * Manages a stack of sprite layers for one graffiti placed at a GraffityPosition. Initialize
 * aligns the layers to the position and shows only the first. Callers then reveal layers in child
 * order with ShowNextLevel, or hide them from the top with HideLastLevel or
 * HideAllLayersSequencly. They can also jump to the first, last, random or complete state. A layer
 * counts as shown when its renderer is enabled, and the level queries read that flag. Fades can
 * run in play mode, using easing set in the inspector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

public class GraffitiController : MonoBehaviour
{
	private GraffityPosition _grafitiPosition;

	[FoldoutGroup("Animation")]
	[InfoBox("Can be tested only in play mode\n (defaults to simpe show/hide when not playing)", InfoMessageType.Warning)]
	public bool EnableAnimation = false;

	/// <summary>
	/// Child renderers are collected in Initialize in hierarchy order; index 0 is the first level.
	/// </summary>
	List<SpriteRenderer> _graffitiLevels = new List<SpriteRenderer>();
	List<Sprite> _graffitiSprites = new List<Sprite>();

	[FoldoutGroup("Animation")]
	[ShowIf("EnableAnimation", true)]
	public GoEaseType EaseType = GoEaseType.QuadInOut;
	
	[FoldoutGroup("Animation")]
	[Range(0.01f, 2f)]
	[ShowIf("EnableAnimation", true)]
	public float AnimationDuration = 0.3f;

	List<GraffityPosition> _otherGraffityPositions = new List<GraffityPosition>();

	/// <summary>
	/// Requires at least one child SpriteRenderer, since SetFirstLevel indexes the first one.
	/// onComplete runs synchronously once the first level is shown.
	/// </summary>
	public void Initialize(GraffityPosition graffitiPosition, Action onComplete = null)
	{
		_grafitiPosition = graffitiPosition;
		_graffitiLevels = GetComponentsInChildren<SpriteRenderer>().ToList();
		transform.position = _grafitiPosition.transform.parent.position;
		SetPosition();
		SetFirstLevel();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	[Button("Reset", ButtonSizes.Medium)]
	public void Reset()
	{
		if (_grafitiPosition != null)
		{
			_grafitiPosition.Occupied = false;
		}
		DestroyImmediate(gameObject);
	}

	public void SetPosition()
	{
		if(_graffitiLevels.Count > 0)
		{
			if (_grafitiPosition != null)
			{
				foreach (SpriteRenderer renderer in _graffitiLevels)
				{
					renderer.transform.position = _grafitiPosition.transform.position;
					renderer.transform.localScale = _grafitiPosition.transform.localScale;
				}
			}
			else
			{
				Debug.Log("pos is null");
			}
		}
		else
		{
			Debug.Log("graffiti is null");
		}
	}

	[HorizontalGroup("Commands", 0.5f)]
	[Button("Show Next Level", ButtonSizes.Medium)]
	public void ShowNextLevel(Action onLastLevel = null)
	{
		// The first hidden layer in child order is revealed next, so levels build up from index 0.
		SpriteRenderer graffitiLevel = _graffitiLevels.FirstOrDefault(g => !g.GetComponent<Renderer>().enabled);
		if (graffitiLevel != null)
		{
			Show(graffitiLevel);
			// Show enables the renderer before any fade, so this check already sees the new layer.
			// For example, revealing the fourth of four layers fires onLastLevel.
			if (_graffitiLevels.All(g => g.GetComponent<Renderer>().enabled == true) && onLastLevel != null)
			{
				onLastLevel();
			}
		}
		else
		{
			Debug.LogError("All layers of graffiti is enabled, but event onLastLevel should have been fired one step before! Check logic!");
			if (onLastLevel != null)
			{
				onLastLevel();
			}
		}
	}

	public void ForceCompleteGraffiti(Action onLastLevel = null)
	{
		Debug.Log("Force Graffiti");
		for(int i = 0; i < _graffitiLevels.Count; i++)
		{
			// Layers are enabled directly, without fades, and onLastLevel runs whether or not any
			// layer was hidden.
			_graffitiLevels[i].enabled = true;
		}

		if (onLastLevel != null)
		{
			onLastLevel();
		}
	}

	public int GetGraffitiLevel()
	{
		return _graffitiLevels.Where(g => g.GetComponent<Renderer>().enabled == true).Count();
	}

	[Button("Hide Last Level", ButtonSizes.Medium)]
	[HorizontalGroup("Commands", 0.5f)]
	public void HideLastLevel()
	{
		// Hides the shown layer with the highest index. With animation on, its renderer stays
		// enabled until the fade ends, so another call within AnimationDuration selects the same
		// layer.
		SpriteRenderer graffitiLevel = _graffitiLevels.LastOrDefault(g => g.GetComponent<Renderer>().enabled);
		if (graffitiLevel != null)
		{
			Hide(graffitiLevel);
		}
	}

	public int GetLastLevelSortingOrder()
	{
		SpriteRenderer lastLevel = _graffitiLevels.LastOrDefault(g => g.GetComponent<Renderer>().enabled);
		if (lastLevel != null)
		{
			return lastLevel.sortingOrder;
		}

		Debug.LogError("lastLevel is null in method GetLastLevelSortingOrder!");
		return 1000;
	}

	/// <summary>
	/// Hides every shown layer from the top down, one per timed step, and every completion handler
	/// shares the captured countHidden. At least one layer must be shown, because the first job is
	/// taken from the list by index.
	/// </summary>
	public void HideAllLayersSequencly(float timeForHide)
	{
		List<Job> layers = new List<Job>();
		int layersCount = _graffitiLevels.Where(g => g.GetComponent<Renderer>().enabled).Count();

		float waitTime = timeForHide / layersCount;
		int countHidden = layersCount;
		for(int i = 0; i < layersCount; i++)
		{
			Job job = Job.Make(Wait(waitTime));
			job.OnJobComplete += (wasKilled) => {
				if(countHidden > 0)
				{
					HideLastLevel();
					// Trace with three shown layers and timeForHide 0.9: job 2 starts at once.
					// After 0.3 s it hides a layer and starts job 1, which then starts job 0. Job
					// 0's completion hides the third layer and clears the list, 0.9 s after the
					// call.
					layers[countHidden - 1].Start();
					countHidden--;
				}
				else
				{
					HideLastLevel();
					layers.Clear();
				}
			};
			layers.Add(job);
		}

		layers[countHidden - 1].Start();
		countHidden--;
	}

	private IEnumerator Wait(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}

	private void Show(SpriteRenderer graffitiLevel)
	{
		if (graffitiLevel != null)
		{
			if (EnableAnimation && Application.isPlaying)
			{
				graffitiLevel.color = new Color(1f, 1f, 1f, 0f);
				graffitiLevel.GetComponent<Renderer>().enabled = true;
				Go.to(graffitiLevel, AnimationDuration, new GoTweenConfig().colorProp("color", new Color(1, 1, 1, 1), false).setEaseType(EaseType));
			}
			else
			{
				graffitiLevel.GetComponent<Renderer>().enabled = true;
			}
		}
	}

	private void Hide(SpriteRenderer graffitiLevel)
	{
		if (graffitiLevel != null)
		{
			if (EnableAnimation && Application.isPlaying)
			{
				// The renderer is disabled only in the completion handler, after the fade to
				// transparent.
				Go.to(graffitiLevel, AnimationDuration, new GoTweenConfig().colorProp("color", new Color(1, 1, 1, 0), false).setEaseType(EaseType))
				  .setOnCompleteHandler(t => graffitiLevel.GetComponent<Renderer>().enabled = false);
			}
			else
			{
				graffitiLevel.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public void SetRandomLevel()
	{
		_graffitiLevels.ForEach(s => s.GetComponent<Renderer>().enabled = false);
		_graffitiLevels[0].GetComponent<Renderer>().enabled = true;
		// The integer Random.Range excludes its upper bound. With four layers, randLayers is 0 to
		// 3, so 1, 1, 2 or 3 layers end up shown, always including index 0.
		int randLayers = UnityEngine.Random.Range(0, _graffitiLevels.Count);
		for(int i = 0; i < randLayers; i++)
		{
			_graffitiLevels[i].GetComponent<Renderer>().enabled = true;
		}
	}

	public void SetFirstLevel()
	{
		_graffitiLevels.ForEach(s => s.GetComponent<Renderer>().enabled = false);
		_graffitiLevels[0].GetComponent<Renderer>().enabled = true;
	}

	public void SetLastLevel()
	{
		_graffitiLevels.ForEach(s => s.GetComponent<Renderer>().enabled = true);
	}

	void SetLayerOrder(SpriteRenderer graffitiLayer)
	{
		graffitiLayer.sortingOrder = GetNextSortOrder();
	}

	void GetAllOtherGrafitiPositionsInTheMask()
	{
		// Searches the whole subtree of the position's parent, then drops this graffiti's own
		// position; GetNextSortOrder reads the result.
		GraffityPosition[] otherGraffityPositions = _grafitiPosition.transform.parent.GetComponentsInChildren<GraffityPosition>();
		_otherGraffityPositions = otherGraffityPositions.Where(p => !p.Equals(_grafitiPosition)).ToList();
		Debug.Log("other graffiti positions: " + _otherGraffityPositions.Count);
		_otherGraffityPositions.ForEach(p => Debug.Log("other graffiti position name: " + p.gameObject.name));
	}

	int GetNextSortOrder()
	{
		int sortOrder = -1;
		int maxSortingOrder = -1;

		for(int i = 0; i < _otherGraffityPositions.Count; i++)
		{
			GraffityPosition grafitiPosition = _otherGraffityPositions[i];
			SpriteRenderer[] allLayers = grafitiPosition.GetComponentsInChildren<SpriteRenderer>();
			for(int j = 0; j < allLayers.Length; j++)
			{
				if(allLayers[j].enabled && allLayers[j].sortingOrder > maxSortingOrder)
				{
					maxSortingOrder = allLayers[j].sortingOrder;
				}
			}
		}

		// Adds this position's current order to the highest enabled order among the other
		// positions (-1 if none), plus 2. For example, current 3 and others' max 5 give 10, and
		// with nothing enabled anywhere the result is 0.
		sortOrder = GetCurrentSortingOrder() + maxSortingOrder + 2;
		return sortOrder;
	}

	/// <summary>
	/// Reads renderers under the GraffityPosition, not _graffitiLevels, and returns -1 when none is
	/// enabled.
	/// </summary>
	int GetCurrentSortingOrder()
	{
		int order = -1;
		SpriteRenderer[] graffitiLevels = _grafitiPosition.GetComponentsInChildren<SpriteRenderer>();
		for (int j = 0; j < graffitiLevels.Length; j++)
		{
			if (graffitiLevels[j].enabled && graffitiLevels[j].sortingOrder > order)
			{
				order = graffitiLevels[j].sortingOrder;
			}
		}
		Debug.Log("Current Order: " + order);
		return order;
	}
}
