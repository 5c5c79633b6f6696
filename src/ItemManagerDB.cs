/*
 * A Unity component whose Start and Update callbacks are empty, so it has no behaviour.
 */
using UnityEngine;
using TabTale;

public class ItemManagerDB : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	}
}
