using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Linq;

/// <summary>
/// Inbox view with a messages tab and a prizes tab. Rows are rebuilt from the shared request state
/// every time a tab is shown.
/// </summary>
public class MessagesListView : GameView
{
	public Toggle selectAllToggle;

	public GameObject sendButtonEnabled;
	public GameObject sendButtonDisabled;

	public GameObject parentMessages;
	public GameObject parentPrizes;

	public GameObject prefabMessageAsks;
	public GameObject prefabMessageSent;
	public GameObject prefabPrizeEventEnd;
	public GameObject prefabPrizeGift;
	
	public ScrollRect scrollRect;

	private List<MessageAndPrizeItem> messageElementsList;
	private List<MessageAndPrizeItem> prizeElementsList;
	private List<string> imageUrls;
	private List<Image> imageObjects;
	private bool checkingActive;
	private bool selectAllChanging;
	private bool prizesScrollSet = false;


	/// <summary>
	/// Sound manager
	/// </summary>
	[Inject]
	public SoundManager soundManager {get;set;}


	/// <summary>
	/// Requests manager
	/// </summary>
	[Inject]
	public RequestsManager requestsManager { get; set; }


	/// <summary>
	/// Relationship state model
	/// </summary>
	[Inject]
	public RelationshipStateModel relationshipStateModel { get; set; }


	/// <summary>
	/// Picture loading manager
	/// </summary>
	[Inject]
	public PictureLoadingManager pictureLoadingManager { get; set; }


	/// <summary>
	/// Request state model
	/// </summary>
	[Inject]
	public RequestStateModel requestStateModel { get; set; }


	/// <summary>
	/// Energy system service
	/// </summary>
	[Inject]
	public EnergySystemService energySystemService { get; set; }
	
	
	/// <summary>
	/// Signal for refreshing the UI of the messages layout
	/// </summary>
	[Inject]
	public RefreshMessagesUI refreshMessagesUI { get; set; }


	/// <summary>
	/// Sync service
	/// </summary>
	[Inject]
	public ISyncService syncService { get; set; }


	/// <summary>
	/// Player info service
	/// </summary>
	[Inject]
	public PlayerInfoService playerInfoService { get; set; }

	/// <summary>
	/// Signal dispatched after the received requests were listed
	/// </summary>
	[Inject]
	public RequestReceivedSignal requestReceivedSignal { get; set; }
	/// <summary>
	/// Shows the content of messages ( 2 tabs)
	/// </summary>
	public void ShowMessages()
	{
		// These lists are replaced rather than cleared. Picture callbacks index into imageObjects
		// by the order of imageUrls, so the two must grow together.
		imageUrls = new List<string>();
		imageObjects = new List<Image>();
		messageElementsList = new List<MessageAndPrizeItem>();
		
		// Destroy is deferred to the end of the frame, so old children still exist during this
		// frame while the new rows are added.
		foreach (Transform child in parentMessages.transform) 
			GameObject.Destroy(child.gameObject);
		
		//get all states (ask and gift)
		try
		{
			foreach (RequestStateData sharedState in requestStateModel.GetAllSharedState())
			{
				if (sharedState.receiver == playerInfoService.PlayerId)
				{
					// Requests with status None are shown and then marked Received below, so a new
					// request appears once as unseen and stays listed until it is claimed.
					if((sharedState.status == RequestStatus.Received) || (sharedState.status == RequestStatus.None))
					{
						
						string messageText = string.Empty;
						MessageAndPrizeItem messageElement = null;
						if (sharedState.type == RequestType.askFor)
						{
							try {
								// If the name lookup throws, the row is still added with empty
								// text.
								messageText = relationshipStateModel.GetFriendName(sharedState.sender) + " asks you to send a life!";
							} catch (System.Exception)
							{
								System.Console.WriteLine("Cannot get FriendName " + sharedState.sender);
							}
							messageElement = GetMessageAsksElement();
						}
						
						if (sharedState.type == RequestType.gift)
						{
							try {
								messageText = relationshipStateModel.GetFriendName(sharedState.sender) + " sent you a life!";
							} catch (System.Exception)
							{
								System.Console.WriteLine("Cannot get FriendName " + sharedState.sender);
							}
							messageElement = GetMessageSentElement();
						}
						
						// Only askFor and gift requests produce rows. Other types are skipped, but
						// they can still be marked Received.
						if (null != messageElement)
						{
							// The URL is added in the same step as its avatar so that index i of
							// imageUrls matches index i of imageObjects.
							imageUrls.Add (relationshipStateModel.GetFriendImage(sharedState.sender));
							messageElement.id = sharedState.id;
							messageElement.senderId = sharedState.sender;
							messageElement.messageText.text = messageText;
							messageElementsList.Add(messageElement);
							imageObjects.Add (messageElement.avatar);
							PutElementInScrollList(messageElement, parentMessages);
						}
						if(sharedState.status == RequestStatus.None){
							requestStateModel.MarkReceivedRequest(sharedState.id);
						}
					}
				}
			}
			
			// This is dispatched only if the whole loop completes. An exception inside the loop
			// skips it and leaves the rows built so far.
			requestReceivedSignal.Dispatch(null);
		}
		catch (System.Exception)
		{
			System.Console.WriteLine("Cannot get AllSharedState");
		}
		
		// Load images into sprites
		pictureLoadingManager.LoadImages(imageUrls, new PictureLoadingManager.CallbackEventHandler(PictureLoaderCallback));
		
		CheckToDisableSendButton();
		
		scrollRect.verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// Pictures the loader callback.
	/// </summary>
	/// <param name="loadedSprite">Loaded sprite.</param>
	/// <param name="index">Index.</param>
	public void PictureLoaderCallback(Sprite loadedSprite, int index)
	{
		if (imageObjects.Count > index && null != imageObjects.ElementAt(index))
		{
			imageObjects.ElementAt(index).sprite = loadedSprite;
		}
	}

	/// <summary>
	/// Shows the content of prizes ( 2 tabs)
	/// </summary>
	public void ShowPrizes()
	{
		// Prize rows are only cleared here. The prize factory methods below are not called from
		// this class.
		foreach (Transform child in parentPrizes.transform) 
			GameObject.Destroy(child.gameObject);
		
		prizeElementsList = new List<MessageAndPrizeItem>();
		HideSendButton();
		scrollRect.verticalNormalizedPosition = 1f;

		prizesScrollSet = false;
	}



	/// <summary>
	/// Puts the element in scroll list.
	/// </summary>
	/// <param name="listElement">List element.</param>
	private void PutElementInScrollList(MessageAndPrizeItem listElement, GameObject parent)
	{
		// When reparented into a scaled layout, instantiated rows keep their world transform. So
		// rotation, depth and scale are reset to keep rows flat and at unit size.
		listElement.transform.SetParent(parent.transform);
		listElement.transform.localEulerAngles = new Vector3 (0, 0, 0);
		listElement.transform.localPosition = new Vector3(listElement.transform.localPosition.x, listElement.transform.localPosition.y, 0);
		listElement.transform.localScale = new Vector3(1, 1, 1);
		listElement.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Runs only once after each ShowPrizes. Inertia is switched off first so that the reset in the
	/// coroutine is not overridden by leftover scroll velocity.
	/// </summary>
	public void CheckPrizesScroll()
	{
		if (!prizesScrollSet)
		{
			scrollRect.inertia = false;
			
			this.StartCoroutine(SetAndStopPrizeScroll());
			
			prizesScrollSet = true;
		}
	}



	/// <summary>
	/// Sets the scroll bar and stops the movement
	/// Since setting the inertia = false is not operational
	/// at the time of setting the scroll bar we have to do it inside
	/// the coroutine
	/// </summary>
	/// <returns>The and stop movement.</returns>
	private IEnumerator SetAndStopPrizeScroll()
	{
		// Waits one frame for the layout to settle before stopping movement and snapping to the
		// top; inertia is then switched back on.
		yield return null;
		scrollRect.StopMovement();
		scrollRect.verticalNormalizedPosition = 1f;
		scrollRect.inertia = true;
	}


	/// <summary>
	/// Gets the message asks element.
	/// </summary>
	/// <returns>The message asks element.</returns>
	private MessageAndPrizeItem GetMessageAsksElement()
	{
		GameObject obj;
		obj = (GameObject)GameObject.Instantiate (prefabMessageAsks);
		MessageAndPrizeItem item = obj.GetComponent<MessageAndPrizeItem>();
		item.messagesListView = this;
		return item;
	}


	/// <summary>
	/// Gets the message sent element.
	/// </summary>
	/// <returns>The message sent element.</returns>
	private MessageAndPrizeItem GetMessageSentElement()
	{
		GameObject obj;
		obj = (GameObject)GameObject.Instantiate (prefabMessageSent);
		MessageAndPrizeItem item = obj.GetComponent<MessageAndPrizeItem>();
		item.messagesListView = this;
		return item;
	}


	/// <summary>
	/// Gets the prize event end element.
	/// </summary>
	/// <returns>The prize event end element.</returns>
	private MessageAndPrizeItem GetPrizeEventEndElement()
	{
		GameObject obj;
		obj = (GameObject)GameObject.Instantiate (prefabPrizeEventEnd);
		MessageAndPrizeItem item = obj.GetComponent<MessageAndPrizeItem>();
		item.messagesListView = this;
		return item;
	}


	/// <summary>
	/// Gets the prize gift element.
	/// </summary>
	/// <returns>The prize gift element.</returns>
	private MessageAndPrizeItem GetPrizeGiftElement()
	{
		GameObject obj;
		obj = (GameObject)GameObject.Instantiate (prefabPrizeGift);
		MessageAndPrizeItem item = obj.GetComponent<MessageAndPrizeItem>();
		item.messagesListView = this;
		return item;
	}

	/// <summary>
	/// Select all the messages in a list
	/// </summary>
	public void OnClickHandlerSelectAll()
	{
		// The sound plays even when the call comes from a programmatic toggle change
		// (selectAllChanging).
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		if (!selectAllChanging)
		{
			// checkingActive stops each row's toggle change from calling back into
			// SetAllToggleCheck while all rows are being set.
			checkingActive = true;

			foreach(MessageAndPrizeItem messageElement in messageElementsList)
			{
				messageElement.toggle.isOn = selectAllToggle.isOn;
			}
			checkingActive = false;
			CheckToDisableSendButton();
		}
	}

	/// <summary>
	/// Enable Send button
	/// </summary>
	private void EnableSendButton()
	{
		sendButtonEnabled.SetActive(true);
		sendButtonDisabled.SetActive(false);
	}

	/// <summary>
	/// Disables the Send button
	/// </summary>
	private void DisableSendButton()
	{
		sendButtonEnabled.SetActive(false);
		sendButtonDisabled.SetActive(true);
	}


	/// <summary>
	/// Hides both states of the Send button
	/// </summary>
	private void HideSendButton()
	{
		sendButtonEnabled.SetActive(false);
		sendButtonDisabled.SetActive(false);
	}


	/// <summary>
	/// Checks to disable send button
	/// </summary>
	private void CheckToDisableSendButton()
	{
		HideSendButton();
	}


	/// <summary>
	/// Updates the Send button for the given tab
	/// </summary>
	/// <param name="enableTab">Enable tab.</param>
	public void CheckSendButton(ModalPopupMessage.MessagesTabs enableTab)
	{
		if (enableTab.Equals(ModalPopupMessage.MessagesTabs.Messages))
		{
			CheckToDisableSendButton();
		}
		else
			HideSendButton();
	}

	/// <summary>
	/// Sets the all toggle button
	/// </summary>
	public void SetAllToggleCheck()
	{
		// The selectAllChanging flags around each assignment stop OnClickHandlerSelectAll from
		// running again when the toggle's value change fires. The toggle is true only if the list
		// is non-empty and every row is checked.
		if (!checkingActive)
		{
			selectAllChanging = true;
			selectAllToggle.isOn = false;
			selectAllChanging = false;

			if (null != messageElementsList && messageElementsList.Count > 0)
			{
				bool setSelectAll = true;
				foreach(MessageAndPrizeItem messageElement in messageElementsList)
				{
					if (!messageElement.toggle.isOn)
					{
						setSelectAll = false;
					}
				}
				
				if (setSelectAll)
				{
					selectAllChanging = true;
					selectAllToggle.isOn = true;
					selectAllChanging = false;
				}
			}

			CheckToDisableSendButton();
		}
	}

	/// <summary>
	/// Send button click handler
	/// </summary>
	public void OnClickHandlerSend()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
	}


	/// <summary>
	/// Claims the request and adds one unit of energy
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void AcceptEnergy(string id)
	{
		// Claims first and grants exactly one life, without the second flag. The sync then saves
		// both changes.
		requestStateModel.ClaimReceivedRequest(id);
		energySystemService.ChargeEnergy(1, false);
		RemoveElementFromMessageList (id);
		syncService.SyncData();
		refreshMessagesUI.Dispatch ();
	}


	/// <summary>
	/// Claims the request and sends a gift back to the sender
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="senderId">Sender identifier.</param>
	public void SendEnergy(string id, string senderId)
	{
		requestStateModel.ClaimReceivedRequest(id);
		
		// SendRequest takes a list of recipients; this one holds only the original sender.
		List<string> empty = new List<string>();
		empty.Add(senderId);
		requestsManager.SendRequest(empty, RequestType.gift);

		RemoveElementFromMessageList (id);
		syncService.SyncData();
		refreshMessagesUI.Dispatch ();
	}


	/// <summary>
	/// Removes the element with the given id from the messages list
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void RemoveElementFromMessageList(string id)
	{
		// Rebuilds the list without matching rows, destroying every row with that id, duplicates
		// included. An unknown id leaves the list unchanged.
		List<MessageAndPrizeItem> newElementsList = messageElementsList;
		messageElementsList = new List<MessageAndPrizeItem>();
		
		for (var i = 0; i < newElementsList.Count; i++)
		{
			if (newElementsList[i].id == id)
				GameObject.Destroy(newElementsList[i].gameObject);
			else
				messageElementsList.Add (newElementsList [i]);
		}
	}
}
