/*
 * A GameView subclass whose only member is an empty public constructor.
 */
using UnityEngine;
using TabTale;

public class CallToActionMarkerController : GameView 
{
	public CallToActionMarkerController () 
	{
	}
}
