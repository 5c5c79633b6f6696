using System.Collections.Generic;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class LivesTests
{
	/// <summary>Saved state as a sync with the game's server would have left it.</summary>
	static void Saved<T>(T data) where T : class, IStateData, new()
	{
		Directory.CreateDirectory(StateModel<T>.StateDirectory);
		File.WriteAllText(Path.Combine(StateModel<T>.StateDirectory, data.GetStateName() + ".json"), JsonUtility.ToJson(data));
	}

	[Fact]
	public void AMessageAcceptsALifeOrSendsOneBack()
	{
		var context = ShopTests.Boot();
		var friend = new RelationshipStateData { id = "friend", name = "Ann" };
		Saved(new RelationshipsStateData { relationships = { friend } });
		Saved(new RequestsStateData { requests = {
			new RequestStateData { id = "gift", sender = "friend", receiver = "0", type = RequestType.gift },
			new RequestStateData { id = "ask", sender = "friend", receiver = "0", type = RequestType.askFor } } });
		var energy = context.Get<EnergySystemService>();
		energy.ConsumeEnergy(2);
		var sent = new List<string>();
		Application.LogCallback log = (message, stack, type) => { if (message.StartsWith("Request gift")) sent.Add(message); };
		Application.logMessageReceived += log;

		context.Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked));
		var messages = Object.FindObjectOfType<MessagesListView>();
		messages.ShowMessages();
		var rows = messages.parentMessages.GetComponentsInChildren<MessageAndPrizeItem>();
		Assert.Equal(new[] { "Ann sent you a life!", "Ann asks you to send a life!" }, rows.Select(r => r.messageText.text));

		rows[0].OnClickHandlerAcceptEnergy();
		rows[1].OnClickHandlerSendEnergy();
		Application.logMessageReceived -= log;
		World.Run(0.1f);
		Assert.Equal(energy.MaxEnergy - 1, energy.Energy);
		Assert.Single(sent);
		Assert.All(context.Get<RequestStateModel>().GetAllSharedState(), r => Assert.Equal(RequestStatus.Claimed, r.status));
		Assert.Empty(messages.parentMessages.GetComponentsInChildren<MessageAndPrizeItem>());
	}
}
