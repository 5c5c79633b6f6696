/*
 * Fills a character description panel: name, description text, a sprite fetched by name from the
 * injected SpriteStorage, and visibility, label, description and fill for the effect slots.
 */
using strange.extensions.injector.api;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class CharacterDescriptionController : GameView
{
	public Text CharacterName;

	public Text CharacterDescription;

	public Image CharacterImage;

	public GameObject Effect_1;

	public Image Effect_1_Fill;

	public Text Effect_1_Text;

	public Text Effect_1_Description;

	public GameObject Effect_2;


    [Inject]
    public SpriteStorage SpriteStorage { get; set; }

	public void SetImage(string characterImage)
	{
		CharacterImage.sprite = SpriteStorage.Get(characterImage);
	}

	public void SetDescription(string characterDescription)
	{
		CharacterDescription.text = characterDescription;
	}

	public void SetCharacterName(string characterName)
	{
		CharacterName.text = characterName;
	}

	public void ActivateEffect1(bool activate)
	{
		Effect_1.SetActive(activate);
	}

	public void ActivateEffect2(bool activate)
	{
		Effect_2.SetActive(activate);
	}

	public void SetEffect1Text(string text)
	{
		Effect_1_Text.text = text;
	}

	public void SetEffect1Description(string txt)
	{
		Effect_1_Description.text = txt;
	}

	public void SetEffect1Fill(float value)
	{
		// Maps a 0 to 10 value inversely onto the fill, so 0 gives a full bar, 3 gives 0.7 and 10
		// gives an empty one.
		Effect_1_Fill.fillAmount = (10f - value) / 10f;
	}

	public void SetEffect2Text(string text)
	{
	}

	public void SetEffect2Description(string txt)
	{
	}

	public void SetEffect2Fill(float value)
	{
	}

	public void ResetEffect1()
	{
	}

	public void ResetEffect2()
	{
	}
}
