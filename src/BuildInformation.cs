/*
 * Shows a toggleable build-info label and can return the same text as a string. The text holds
 * bundle id, product name, platform, version, and the branch, commit and date from GitInfo. A
 * second object is shown or hidden along with the label. Awake stores each new instance in the
 * static BuildInfo, overwriting any earlier one.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildInformation : MonoBehaviour
{
	public Text BuildInfoLabel;
	public GameObject InputToggle;
	public static BuildInformation BuildInfo;
	// Use this for initialization
	void Awake ()
	{
		BuildInfo = this;
	}

	void Start ()
	{
		if (BuildInfoLabel != null)
		{
			BuildInfoLabel.text = Application.bundleIdentifier + " | " +
			                      Application.productName + "\n" +
			                      Application.platform + " | " + Application.version +
			                      "\nBranch | " + GitInfo.GetBranch() +
			                      "\nCommit | " + GitInfo.GetCommit() +
			                      "\nLast opened in editor | " + GitInfo.GetDate();
		}

		// Start fills the label and then toggles once, so a label that is active when Start runs
		// ends up hidden.
		OnToggle();
	}

	public void OnToggle()
	{
		if (BuildInfoLabel != null)
		{
			BuildInfoLabel.gameObject.SetActive(!BuildInfoLabel.gameObject.activeInHierarchy);
			if (InputToggle != null)
			{
				// InputToggle mirrors the label's new activeInHierarchy, so it stays off while the
				// label's parent is inactive.
				InputToggle.gameObject.SetActive(BuildInfoLabel.gameObject.activeInHierarchy);
			}
		}
	}

	/// <summary>
	/// Builds the same text as Start without touching the UI.
	/// </summary>
	public string GetBuildInfo()
	{
		return Application.bundleIdentifier + " | " +
		       Application.productName + "\n" +
		       Application.platform + " | " + Application.version +
		       "\nBranch | " + GitInfo.GetBranch() +
		       "\nCommit | " + GitInfo.GetCommit() +
		       "\nLast opened in editor | " + GitInfo.GetDate();
	}
}
