using UnityEngine;

/// <summary>The list of friends to ask for lives; with no friends it lists nobody.</summary>
public class AskForLivesView : MonoBehaviour
{
	public void CheckLoginAndShowleaderboard()
	{
		Debug.Log("Ask for lives: not signed in, no friends to list");
	}
}
