/*
 * Holds two AskForLivesElement references and disables its own component in Awake, so Unity sends
 * it no per-frame callbacks.
 */
using UnityEngine;

public class TwoFriendsElementControl : MonoBehaviour 
{
	public AskForLivesElement friend1, friend2;
	
	void Awake()
	{
		enabled = false;
	}
}
