// Stand-in for the cloud save sync: there is no server, so there is nothing to sync. A sync
// dispatches ModelSyncStartSignal then ModelSyncCompletedSignal at once with nothing changed; as no
// server ever answers, IsTimeOut() is true.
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
		[Inject] public ModelSyncStartSignal startSignal { get; set; }
		[Inject] public ModelSyncCompletedSignal completedSignal { get; set; }

		public void SyncData()
		{
			Debug.Log("Model sync: no server, nothing changed");
			startSignal.Dispatch();
			completedSignal.Dispatch();
		}

		/// <summary>Whether the last sync got no answer from the server: always.</summary>
		public bool IsTimeOut() { return true; }
	}
}
