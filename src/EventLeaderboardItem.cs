/*
 * UI references for one leaderboard row, plus an ID and a numeric score kept out of the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventLeaderboardItem : MonoBehaviour
{
    public Image background;
    public Text rank;
    public Image avatar;
    public Text name;
    public Text score;

    [HideInInspector]
    public string ID;
    [HideInInspector]
    public int scoreNumber;
}
