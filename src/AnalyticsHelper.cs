/*
 * Translates internal power-up identifiers into readable names for analytics, with one method for
 * level-specific items and one for their groups. Both use an exact, case-sensitive string switch
 * and fall back to an empty string for anything not listed, so callers must treat an empty result
 * as unrecognized.
 */
using UnityEngine;

/// <summary>
/// This class should help analytics functionality.
/// </summary>
public class AnalyticsHelper : MonoBehaviour {
	/// <summary>
	/// Gets the proper item name for analytics.
	/// </summary>
	/// <returns>The proper item name for analytics.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetProperItemNameForAnalytics(string id)
	{
		// Stays empty when no case matches, including a null id, because a switch on a null string
		// matches none of the cases.
		string itmKey = string.Empty;
		// The suffix after the underscore becomes the level, e.g. "Pookie_3" maps to "Golden Spray
		// L.3"; only levels 1 to 5 of the five groups are mapped.
		switch (id)
		{
			case "Lasagna_1":		itmKey = "Speed L.1";break;
			case "Lasagna_2":		itmKey = "Speed L.2";break;
			case "Lasagna_3":		itmKey = "Speed L.3";break;
			case "Lasagna_4":		itmKey = "Speed L.4";break;
			case "Lasagna_5":		itmKey = "Speed L.5";break;
			case "Invisibility_1":	itmKey = "Invisibility L.1";break;
			case "Invisibility_2":	itmKey = "Invisibility L.2";break;
			case "Invisibility_3":	itmKey = "Invisibility L.3";break;
			case "Invisibility_4":	itmKey = "Invisibility L.4";break;
			case "Invisibility_5":	itmKey = "Invisibility L.5";break;
			case "Pookie_1":		itmKey = "Golden Spray L.1";break;
			case "Pookie_2":		itmKey = "Golden Spray L.2";break;
			case "Pookie_3":		itmKey = "Golden Spray L.3";break;
			case "Pookie_4":		itmKey = "Golden Spray L.4";break;
			case "Pookie_5":		itmKey = "Golden Spray L.5";break;
			case "Odie_1":			itmKey = "Distraction Chopper L.1";break;
			case "Odie_2":			itmKey = "Distraction Chopper L.2";break;
			case "Odie_3":			itmKey = "Distraction Chopper L.3";break;
			case "Odie_4":			itmKey = "Distraction Chopper L.4";break;
			case "Odie_5":			itmKey = "Distraction Chopper L.5";break;
			case "Timefreeze_1":	itmKey = "Timer L.1";break;
			case "Timefreeze_2":	itmKey = "Timer L.2";break;
			case "Timefreeze_3":	itmKey = "Timer L.3";break;
			case "Timefreeze_4":	itmKey = "Timer L.4";break;
			case "Timefreeze_5":	itmKey = "Timer L.5";break;
		}

		return itmKey;
	}

	/// <summary>
	/// Gets the proper group name for analytics.
	/// </summary>
	/// <returns>The proper group name for analytics.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetProperGroupNameForAnalytics(string id)
	{
		string itmKey = string.Empty;
		// Expects the bare group prefix without a level suffix, so "Odie" gives "Distraction
		// Chopper" while "Odie_2" gives an empty string.
		switch (id)
		{
			case "Lasagna":   itmKey = "Speed";break;
			case "Invisibility":    itmKey = "Invisibility";break;
			case "Pookie":      itmKey = "Golden Spray";break;
			case "Odie":        itmKey = "Distraction Chopper";break;
			case "Timefreeze":   itmKey = "Timer";break;
		}
		
		return itmKey;		
	}
}
