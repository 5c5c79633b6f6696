/*
 * Destroys its own GameObject once the attached particle system and its children have finished.
 */
using UnityEngine;

public class CostumeChangeFX : MonoBehaviour {

	private ParticleSystem particles;

	void Start () {
		particles = GetComponent<ParticleSystem>();
	}
	
	void Update () {
		if(isActiveAndEnabled)
		{
			if(!particles.IsAlive(true))
			{
				Destroy (gameObject);
			}
		}
	}
}
