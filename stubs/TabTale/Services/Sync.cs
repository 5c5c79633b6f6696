// Stand-in for the cloud save sync: there is no server, so there is nothing to sync. ModelSyncStartSignal
// and ModelSyncCompletedSignal tell of progress brought down from the cloud; as nothing comes down, a
// sync dispatches neither; as no server ever answers, IsTimeOut() is true.
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public interface ISyncService
	{
		void SyncData();
	}

	public class ModelSyncStartSignal : Signal { }

	public class ModelSyncCompletedSignal : Signal { }

	public class ModelSyncService : ISyncService
	{
		public void SyncData()
		{
			Debug.Log("Model sync: no server, nothing changed");
		}

		/// <summary>Whether the last sync got no answer from the server: always.</summary>
		public bool IsTimeOut() { return true; }
	}
}
