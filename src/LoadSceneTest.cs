using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.A))
		{
			// The scene "Restart" must be in the build's scene list. Loading it replaces the open
			// scenes.
			SceneManager.LoadScene("Restart");
		}
	}
}
