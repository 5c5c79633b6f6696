using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// Popup showing the day's reward it was opened with (DailyRewardManager gives it before opening).
/// Close and back play the out animation; its event tells the map and closes the popup.
/// </summary>
public class ModalPopupDailyReward : BaseModalView, IBackButtonListener, IModalDataReceiver<DailyRewardData>
{
	[Inject]
	public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

	public Text dayText;
	public Text rewardText;

	public void SetData(DailyRewardData data)
	{
		dayText.text = "DAY " + data.day;
		rewardText.text = string.Join("\n", data.reward.rewards.Select(r => "x" + r.value + " " + r.key).ToArray());
	}

	protected override void AddListeners()
	{
		base.AddListeners();
		dailyRewardAnimationOutFinished.AddListener(OnDailyRewardAnimationOutFinished);
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		dailyRewardAnimationOutFinished.RemoveListener(OnDailyRewardAnimationOutFinished);
	}

	public void OnClickHandlerClose()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		gameObject.GetComponent<Animator>().SetTrigger("AnimationOut");
	}

	public override bool HandleBackButtonPress()
	{
		OnClickHandlerClose();
		return true;
	}

	void OnDailyRewardAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}
}
