/*
 * Plain data holder that pairs a game mode with its description.
 */
using UnityEngine;

public class GameModeConversion
{
	public string GameMode;
	public string GameModeDescription;
}
