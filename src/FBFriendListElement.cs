/*
 * Holds the widgets and values of one leaderboard row in public fields; only DisableRewardButton
 * acts on them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>One row of a friends' leaderboard.</summary>
public class FBFriendListElement : MonoBehaviour
{
	public Text rank;
	/// <summary>
	/// new hides the inherited name; this field is a Text.
	/// </summary>
	public new Text name;
	public Text score;
	public Image avatar;
	public Image background;
	public GameObject rewardButton;
	public int scoreNumber;
	public string ID;
	public MonoBehaviour leaderboardView;

	public void DisableRewardButton()
	{
		if (rewardButton != null) rewardButton.SetActive(false);
	}
}
