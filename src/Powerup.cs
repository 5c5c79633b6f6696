/*
 * Pickup variant carrying a power type, spawn weight and run time in seconds, plus renderers the
 * manager flashes; FxPlay starts an attached PowerFxController effect when one exists.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

public class Powerup : Pickup
{	
	public PowerupConfigData.Type powerType;
	public float weight;
	public float duration = 7f;
	public List<Renderer> powerupMeshes = new List<Renderer>();
	public Renderer shadowR;
	public Renderer glitter;

	// Use this for initialization
	void Start() 
	{
		base.Start();	
	}
	
	public void FxPlay()
	{
		PowerFxController fxControl = GetComponent<PowerFxController>();
		if (fxControl != null)
		{
			fxControl.Play();
		}
	}
}
