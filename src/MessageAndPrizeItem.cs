/*
 * A row in the messages list. The list view sets id, senderId and messagesListView when it builds
 * the row, and the accept and send handlers pass those ids back to it. Opening a message instead
 * queues the read-message popup through the modality manager and then dispatches the started
 * signal.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class MessageAndPrizeItem : GameView
{
	public string id;
	public string senderId;
	public Image avatar;
	public Text title;
	public Text messageText;
	public Toggle toggle;
	public MessagesListView messagesListView;

	/// <summary>
	/// Modality manager
	/// </summary>
	[Inject]
	public IModalityManager modalityManager { get; set; }

	/// <summary>
	/// Signal Dispatcher: On read message popup modal window started
	/// </summary>
	[Inject]
	public ReadMessagePopupModalStarted readMessagePopupModalStarted { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	private void OpenReadMessagePopup()
	{
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ReadMessagePopup", IModalMaskType.Masked), true, true);

		// The started signal goes out only after the popup handle has been added.
		readMessagePopupModalStarted.Dispatch();
	}

	/// <summary>
	/// Open display panel when element clicked
	/// </summary>
	public void OnClickHandlerOpenMessage()
	{
		OpenReadMessagePopup();

		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
	}

	public void OnClickHandlerSelectClicked()
	{
		// If the row was not built by the list view this is null, and the click is ignored with no
		// sound.
		if (null != messagesListView)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
			messagesListView.SetAllToggleCheck();
		}
	}

	public void OnClickHandlerAcceptEnergy()
	{
		if (null != messagesListView)
		{
			messagesListView.AcceptEnergy(this.id);
		}
	}

	public void OnClickHandlerSendEnergy()
	{
		if (null != messagesListView)
		{
			messagesListView.SendEnergy (this.id, this.senderId);
		}
	}
}
