using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a group of objects that only one or a few of the hero's animation clips use (music notes,
/// props, extra sprites) switched off while any other clip plays, so they cost nothing the rest of
/// the time. It registers itself with the Game; the hero hands the names of its playing clips to
/// every registered optimizer through Toggle.
/// </summary>
public class AnimationGroupOptimizer : MonoBehaviour
{
	/// <summary>
	/// Names of the clips during which the group is needed.
	/// </summary>
	public List<string> clipNames = new List<string>();

	/// <summary>
	/// The objects switched on and off. If the prefab leaves the list empty, this object's direct
	/// children form the group.
	/// </summary>
	public List<GameObject> group = new List<GameObject>();

	void Awake()
	{
		if (group.Count == 0)
		{
			foreach (Transform child in transform)
			{
				group.Add(child.gameObject);
			}
		}
	}

	void Start()
	{
		if (Game.game != null && !Game.game.animationGroupOptimizers.Contains(this))
		{
			Game.game.AddAnimationGroupOptimizer(this);
		}
	}

	void OnDestroy()
	{
		// The hero and its costumes are rebuilt with every level, so a destroyed optimizer must not
		// stay in the Game's list.
		if (Game.game != null)
		{
			Game.game.animationGroupOptimizers.Remove(this);
		}
	}

	/// <summary>
	/// Whether the group is needed while the named clip plays.
	/// </summary>
	public bool IsUsedBy(string clipName)
	{
		return clipName != null && clipNames.Contains(clipName);
	}

	/// <summary>
	/// Switches the group on if the clip that now plays uses it, and off otherwise.
	/// </summary>
	public void Toggle(string clipName)
	{
		bool active = IsUsedBy(clipName);
		for (int i = 0; i < group.Count; i++)
		{
			if (group[i] != null && group[i].activeSelf != active)
			{
				group[i].SetActive(active);
			}
		}
	}
}
