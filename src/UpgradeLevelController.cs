/*
 * Shows an upgrade level as a row of star objects. ResetUpgradeLevels hides all stars and restores
 * their scale. SetUpgradeLevel activates the first n stars and animates the newest when the level
 * rises. Initialize must run before any animation because it builds the tween configs. P and O
 * keys step the level up or down.
 */
using UnityEngine;
using TabTale;

public class UpgradeLevelController : MonoBehaviour
{
	public GameObject[] UpgradeLevelStar;
	private int _currentUpgradeLevel;

	private GoTweenConfig _scaleConfig;
	private GoTweenConfig _transformConfig;

	public void Initialize()
	{
		if(_scaleConfig == null)
			_scaleConfig = new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceOut);

		
		if(_transformConfig == null)
			_transformConfig = new GoTweenConfig().localRotation(Quaternion.Euler(0f, 0f, 270f)).setEaseType(GoEaseType.QuadInOut);
	}

	public void SetUpgradeLevel(int newUpgradeLevel)
	{
		for(int i=0; i<UpgradeLevelStar.Length; i++)
		{
			if(i < newUpgradeLevel)
			{
				UpgradeLevelStar[i].SetActive(true);
			}
		}

		// Animates only a rise within the star count. Going from 2 to 3 with 5 stars animates the
		// star at index 2.
		if(_currentUpgradeLevel < newUpgradeLevel && newUpgradeLevel <= UpgradeLevelStar.Length)
			AnimateUpgradeLevel(newUpgradeLevel);

		_currentUpgradeLevel = newUpgradeLevel;
	}

	/// <summary>
	/// The level is 1-based. The star jumps to scale 3 and bounces back to 1 over 1 s while
	/// rotating to 270 degrees over 0.5 s.
	/// </summary>
	public void AnimateUpgradeLevel(int upgradeLevel)
	{
		UpgradeLevelStar[upgradeLevel-1].transform.localScale = new Vector3(3f, 3f, 3f);
		Go.to(UpgradeLevelStar[upgradeLevel-1].transform, 1f, _scaleConfig);
		Go.to(UpgradeLevelStar[upgradeLevel - 1].transform, 0.5f, _transformConfig);
	}

	public void ResetUpgradeLevels()
	{
		UpgradeLevelStar.ForEach(s =>
		                         {
			s.transform.localScale = Vector3.one;
			s.SetActive(false);
		});
	}

	#region Update

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.P))
		{
			// The compound assignment updates _currentUpgradeLevel before SetUpgradeLevel compares
			// against it.
			SetUpgradeLevel(_currentUpgradeLevel += 1);
		}

		if(Input.GetKeyDown(KeyCode.O))
		{
			ResetUpgradeLevels();
			SetUpgradeLevel(_currentUpgradeLevel -= 1);
		}
	}

	#endregion
}
