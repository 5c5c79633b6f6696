/*
 * Shows the current station as a name plus two two-digit level numbers, one digit per pooled Text.
 * Initialize has to run first: it allocates two green digits, a middle piece and two red digits
 * under LayoutParent. Until then UpdateText finds empty digit lists and updates only the name.
 * UpdateText can animate the change with a typewriter effect on the name and a fade-out, swap and
 * fade-in on each digit, while UpdateCustomText writes raw strings at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CorridorUIController : TabTale.GameView 
{
	#region Public Fields

	public Text StationText;
	public Transform LayoutParent;

	/// <summary>
	/// Prefabs pooled in Initialize and removed from the pool in OnDisable.
	/// </summary>
	public GameObject GreenStationNumber;
	public GameObject RedStationNumber;
	public GameObject Middle;

	#endregion
	
	#region Private Fields
	
	/// <summary>
	/// Running typewriter job; it is killed before a new one starts so two effects never edit
	/// StationText at once.
	/// </summary>
	private Job _textFxJob;
	
	#endregion
	
	[ListDrawerSettings(ShowIndexLabels = true)]
	public StationStruct[] IndexLabels;
	
	private List<Text> _greenTexts = new List<Text>();
	private List<Text> _redTexts = new List<Text>();

	#region Injections
	
	[Inject]
	public TabTale.ObjectPool ObjectPool { get; set; }
	
	#endregion

	
	public void Initialize()
	{
	    ObjectPool.AddToPool(GreenStationNumber, 2);
	    ObjectPool.AddToPool(RedStationNumber, 2);
	    ObjectPool.AddToPool(Middle, 1);
	    
	    SetUpIcons();
	}

	private void SetUpIcons()
	{
		for (int i = 0; i < 2; i++)
		{
			var greenStationGo = ObjectPool.Allocate(GreenStationNumber);
			_greenTexts.Add(greenStationGo.GetComponentInChildren<Text>());
			
			greenStationGo.transform.SetParent(LayoutParent, false);
		}
		
		
		var middleGo = ObjectPool.Allocate(Middle);
		middleGo.transform.SetParent(LayoutParent, false);

		for (int i = 0; i < 2; i++)
		{
			var redStationGo = ObjectPool.Allocate(RedStationNumber);
			_redTexts.Add(redStationGo.GetComponentInChildren<Text>());
			
			redStationGo.transform.SetParent(LayoutParent, false);
		}
	}

	public void UpdateText(int id, bool animation = true)
	{
		// Ids beyond the configured labels leave the display unchanged.
		if (IndexLabels.Length <= id) return;
		
		var stationName = IndexLabels[id].StationName;
		var fromLevel = IndexLabels[id].FromLevel;
		var toLevel = IndexLabels[id].ToLevel;

		if (animation)
		{
			if (_textFxJob != null)
			{
				_textFxJob.Kill();
			}
			_textFxJob = Job.Make(TextEffect(stationName));
			_textFxJob.Start();
		}
		else
		{
			StationText.text = stationName;
		}



		// "D2" pads to at least two digits: 7 becomes "07", which shows 0 and 7. A three-digit 123
		// keeps only its first two digits, since there are only two Text slots.
		var firstArgs = fromLevel.ToString("D2");

		for (int i = 0; i < firstArgs.Length; i++)
		{
			if (_greenTexts != null && _greenTexts.Count > i)
			{
				if (firstArgs.Length > i)
				{
					var currentString = firstArgs[i].ToString();
					var currentText = _greenTexts[i];

					if (animation)
					{
						// The alpha fades to 0 over 0.6 s, then the digit is swapped and faded
						// back in, so the change happens while it is invisible.
						Go.to(currentText, 0.6f, new GoTweenConfig().colorProp("color", new Color(0.98f, 0.98f, 0.98f, 0)).setEaseType(GoEaseType.ExpoOut))
							.setOnCompleteHandler(tween =>
							{
								currentText.text = currentString;
								Go.to(currentText, 0.6f, new GoTweenConfig().colorProp("color", new Color(0.98f, 0.98f, 0.98f, 1)).setEaseType(GoEaseType.ExpoIn));
							});
					}
					else
					{
						currentText.text = currentString;
					}
				}
			}
		}

		
		var secondArgs = toLevel.ToString("D2");

		for (int i = 0; i < secondArgs.Length; i++)
		{
			if (_redTexts != null && _redTexts.Count > i)
			{
				if (secondArgs.Length > i)
				{
					var currentString = secondArgs[i].ToString();
					var currentText = _redTexts[i];

					if (animation)
					{
						Go.to(currentText, 0.6f, new GoTweenConfig().colorProp("color", new Color(0.98f, 0.98f, 0.98f, 0)).setEaseType(GoEaseType.ExpoOut))
							.setOnCompleteHandler(tween =>
							{
								currentText.text = currentString;
								Go.to(currentText, 0.6f, new GoTweenConfig().colorProp("color", new Color(0.98f, 0.98f, 0.98f, 1)).setEaseType(GoEaseType.ExpoIn));
							});
					}
					else
					{
						currentText.text = currentString;
					}
				}
			}
		}
	}

	public void UpdateCustomText(string stationName, string from, string to)
	{
		StationText.text = stationName;
		
		// Characters past the second are dropped, and shorter strings leave the remaining digits
		// as they were.
		var firstArgs = @from;

		for (int i = 0; i < firstArgs.Length; i++)
		{
			if (_greenTexts != null && _greenTexts.Count > i)
			{
				if (firstArgs.Length > i)
				{
					_greenTexts[i].text = firstArgs[i].ToString();
				}
			}
		}

		
		var secondArgs = to;

		for (int i = 0; i < secondArgs.Length; i++)
		{
			if (_redTexts != null && _redTexts.Count > i)
			{
				if (secondArgs.Length > i)
				{
					_redTexts[i].text = secondArgs[i].ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Deletes the shown name one character every 0.1 s, then types the new one at the same pace:
	/// replacing a 5-letter name with a 4-letter one takes about 0.9 s.
	/// </summary>
	private IEnumerator TextEffect (string newText) {
		
		var currentBuilder = new StringBuilder(StationText.text);

		while (currentBuilder.Length != 0)
		{
			yield return new WaitForSeconds(0.1f); 
			
			currentBuilder = currentBuilder.Remove(currentBuilder.Length - 1, 1);
			StationText.text = currentBuilder.ToString();
		}
		
		var newTextChars = newText.ToCharArray();
		var newBuilder = new StringBuilder(string.Empty, 50);

		int i = 0;

		while (newBuilder.Length != newTextChars.Length)
		{
			yield return new WaitForSeconds(0.1f);
			
			newBuilder.Append(newTextChars[i]);
			StationText.text = newBuilder.ToString();
			
			i++;
		}
	}

	void OnDisable () {
		ObjectPool.RemoveFromPool(GreenStationNumber);
		ObjectPool.RemoveFromPool(RedStationNumber);
		ObjectPool.RemoveFromPool(Middle);

		if (_textFxJob != null)
		{
			_textFxJob.Kill();
		}
	}
}
