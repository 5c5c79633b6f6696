/*
 * On Awake, copies the parent's MeshFilter sharedMesh onto this object's own MeshFilter; the
 * parent and both components must exist.
 */
using UnityEngine;

public class SetupSpriteMask : MonoBehaviour {

	public SpriteMask Mask;
	public Mesh Mesh;

	public void Awake() {
		Setup();
	}

	public void Setup()
	{
		Mask = GetComponent<SpriteMask>();
		Mesh = transform.parent.GetComponent<MeshFilter>().sharedMesh;
		Mask.transform.GetComponent<MeshFilter>().mesh = Mesh;
	}
}
