/*
 * Fills the static GameDefinitions.objectives table with one objective text per game mode when a
 * scene containing this component starts.
 */
using UnityEngine;

public class LoadingDefinitions : MonoBehaviour
{
    // Use this for initialization
	void Start ()
	{
	    // The table is static and Dictionary.Add throws on a duplicate key, so it is filled only
	    // while empty and later Start calls leave it unchanged. {0} marks where a format argument
	    // goes.
	    if (GameDefinitions.objectives.Count == 0)
	    {
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.BASIC, "Spray {0} times");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.ANGER_MANAGEMENT, "Don't activate car alarms!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.BELLY_RUMBLE, "Don't stop spraying!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.FIRST_TO_FINISH, "Stop 'em!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.NOWHERE_TO_RUN, "No sitting back down!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.ANGER_X_CLIENTS, "Activate {0} car alarms!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.EVENT_MODE, "Cheat cheat cheat!");
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.COMPLETE_X_GRAFFITI, "Complete {0} graffiti");
	    }

	}
}
