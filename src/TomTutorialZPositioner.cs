/*
 * Each LateUpdate pins the object's z to -50, keeping x and y.
 */
using UnityEngine;

public class TomTutorialZPositioner : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {

	}

	void LateUpdate()
	{
		this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, -50f);
	}
}
