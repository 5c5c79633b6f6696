/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class MysteryBoxViewManger : MonoBehaviour {
	
	void Start () {
		 
	}	
	
	void Update () {
		
	}
}
