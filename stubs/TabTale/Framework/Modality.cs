// Stand-in for the maker's game framework: modal popups (opened from their prefab path into the active
// scene, given their data, stacked and closed), the back button (a stack of listeners) and the
// general dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale
{
	public enum IModalMaskType
	{
		/// <summary>A mask object is put behind the popup, over everything below it.</summary>
		Masked,
		NonMasked
	}

	/// <summary>Describes a modal to open: its prefab path, its mask and the data it is given.</summary>
	public interface IModalHandle
	{
		string PrefabPath { get; }
		IModalMaskType MaskType { get; }
		/// <summary>The opened popup's view; null until it is open and again once it is closed.</summary>
		AppModalView AppModalView { get; set; }
		bool IsOpen { get; }
		/// <summary>Hands the handle's data to the popup's receivers.</summary>
		void DeliverData(GameObject popup);
		void OnOpened(AppModalView view);
		void OnClosed();
	}

	/// <summary>A popup script that takes the data of the handle it was opened with.</summary>
	public interface IModalDataReceiver<T>
	{
		void SetData(T data);
	}

	public class AppModalHandle : IModalHandle
	{
		public AppModalHandle(string prefabPath, IModalMaskType maskType = IModalMaskType.Masked)
		{
			PrefabPath = prefabPath;
			MaskType = maskType;
		}

		public string PrefabPath { get; private set; }
		public IModalMaskType MaskType { get; private set; }
		public AppModalView AppModalView { get; set; }
		public bool IsOpen { get { return AppModalView != null; } }

		/// <summary>Raised once the popup is in the scene.</summary>
		public event Action OpenHandlerEvent;
		/// <summary>Raised once the popup is closed.</summary>
		public event Action CloseHandlerEvent;
		/// <summary>Raised with the handle after CloseHandlerEvent, once everything about the close is done.</summary>
		public event Action<IModalHandle> CloseCompleteEvent;

		public virtual void DeliverData(GameObject popup) { }

		public void OnOpened(AppModalView view)
		{
			AppModalView = view;
			if (OpenHandlerEvent != null) OpenHandlerEvent();
		}

		public void OnClosed()
		{
			AppModalView = null;
			if (CloseHandlerEvent != null) CloseHandlerEvent();
			if (CloseCompleteEvent != null) CloseCompleteEvent(this);
		}

		public override string ToString() { return "[Modal " + PrefabPath + "]"; }
	}

	/// <summary>A modal handle with data for the popup's IModalDataReceiver&lt;T&gt; scripts.</summary>
	public class AppModalHandle<T> : AppModalHandle
	{
		public AppModalHandle(string prefabPath, T data, IModalMaskType maskType = IModalMaskType.Masked) : base(prefabPath, maskType)
		{
			Data = data;
		}

		public T Data { get; set; }

		public override void DeliverData(GameObject popup)
		{
			var receivers = popup.GetComponentsInChildren<IModalDataReceiver<T>>(true);
			if (receivers.Length == 0) Debug.LogWarning("Modal " + PrefabPath + " has no IModalDataReceiver<" + typeof(T).Name + "> for its data");
			foreach (var receiver in receivers) receiver.SetData(Data);
		}
	}

	/// <summary>Put on every open popup's root by the modality manager; Close() closes the popup.</summary>
	public class AppModalView : MonoBehaviour
	{
		internal ModalityManager manager;
		internal GameObject mask;

		public IModalHandle Handle { get; internal set; }

		public void Close()
		{
			if (manager != null) manager.Close(Handle);
			else Destroy(gameObject);
		}
	}

	/// <summary>
	/// The base of the popup scripts: a view registered with the back button while it is enabled
	/// (when it is an IBackButtonListener), closed through its AppModalView.
	/// </summary>
	public class BaseModalView : GameView
	{
		[Inject]
		internal IBackButtonService modalBackButtonService { get; set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			SubscribeToBackButtonEvent();
		}

		protected override void OnDisable()
		{
			UnSubscribeFromBackButtonEvent();
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			UnSubscribeFromBackButtonEvent();
			base.OnDestroy();
		}

		public virtual void SubscribeToBackButtonEvent()
		{
			var listener = this as IBackButtonListener;
			if (listener != null && modalBackButtonService != null) modalBackButtonService.AddListener(listener);
		}

		public virtual void UnSubscribeFromBackButtonEvent()
		{
			var listener = this as IBackButtonListener;
			if (listener != null && modalBackButtonService != null) modalBackButtonService.RemoveListener(listener);
		}

		/// <summary>A popup takes the back press, so it does not reach the screens below it.</summary>
		public virtual bool HandleBackButtonPress() { return true; }
	}

	public interface IModalityManager
	{
		/// <summary>
		/// Opens the popup at once. unique: while a popup of that path is open, the new one waits and
		/// opens when that one closes; overlay: the popups already open stay shown (else they are hidden
		/// until it closes).
		/// </summary>
		void Add(IModalHandle handle, bool unique = false, bool overlay = false);
		void Close(IModalHandle handle);
		void CloseAll();
		bool IsModalPresent { get; }
	}

	/// <summary>Opens popups from their prefab path under a modal root in the active scene and keeps their stack.</summary>
	public class ModalityManager : IModalityManager
	{
		public const string RootName = "ModalRoot";
		public const string MaskName = "ModalMask";

		[Inject]
		public ObjectPool objectPool { get; set; }

		class Entry
		{
			public IModalHandle handle;
			public GameObject popup;
			public bool pooled;
			public List<GameObject> hidden = new List<GameObject>();
		}

		readonly List<Entry> _stack = new List<Entry>();
		readonly List<KeyValuePair<IModalHandle, bool>> _waiting = new List<KeyValuePair<IModalHandle, bool>>();

		public bool IsModalPresent { get { Prune(); return _stack.Count > 0; } }

		public void Add(IModalHandle handle, bool unique = false, bool overlay = false)
		{
			Prune();
			if (handle == null) return;
			if (unique)
			{
				var open = _stack.FirstOrDefault(e => e.handle.PrefabPath == handle.PrefabPath);
				if (open != null)
				{
					Debug.Log("ModalityManager: " + handle.PrefabPath + " is already open; this one opens when it closes");
					_waiting.Add(new KeyValuePair<IModalHandle, bool>(handle, overlay));
					return;
				}
			}

			bool pooled = objectPool != null && objectPool.IsInPool(handle.PrefabPath);
			GameObject popup = pooled ? objectPool.Allocate(handle.PrefabPath) : null;
			if (popup == null)
			{
				pooled = false;
				var prefab = ResourceLoader.LoadPrefab(handle.PrefabPath, "ModalityManager");
				if (prefab == null) return;
				popup = UnityEngine.Object.Instantiate(prefab, Root(), false);
				popup.name = prefab.name;
			}
			else popup.transform.SetParent(Root(), false);

			var entry = new Entry { handle = handle, popup = popup, pooled = pooled };
			if (!overlay)
				foreach (var below in _stack)
					if (below.popup != null && below.popup.activeSelf)
					{
						below.popup.SetActive(false);
						entry.hidden.Add(below.popup);
					}

			var view = popup.GetComponent<AppModalView>() ?? popup.AddComponent<AppModalView>();
			view.manager = this;
			view.Handle = handle;
			if (handle.MaskType == IModalMaskType.Masked)
			{
				view.mask = new GameObject(MaskName);
				view.mask.transform.SetParent(Root(), false);
				view.mask.transform.SetSiblingIndex(popup.transform.GetSiblingIndex());
			}
			popup.transform.SetAsLastSibling();
			if (!popup.activeSelf) popup.SetActive(true);
			_stack.Add(entry);
			handle.DeliverData(popup);
			handle.OnOpened(view);
		}

		public void Close(IModalHandle handle)
		{
			var entry = _stack.FirstOrDefault(e => e.handle == handle);
			if (entry == null) return;
			_stack.Remove(entry);
			var view = entry.popup != null ? entry.popup.GetComponent<AppModalView>() : null;
			if (view != null)
			{
				if (view.mask != null) UnityEngine.Object.Destroy(view.mask);
				view.mask = null;
				view.manager = null;
				view.Handle = null;
			}
			if (entry.popup != null)
			{
				if (entry.pooled && objectPool != null && objectPool.IsInstanceAllocated(entry.popup)) objectPool.Release(entry.popup);
				else UnityEngine.Object.Destroy(entry.popup);
			}
			foreach (var below in entry.hidden)
				if (below != null && _stack.Any(e => e.popup == below)) below.SetActive(true);
			handle.OnClosed();
			var next = _waiting.FirstOrDefault(w => w.Key.PrefabPath == handle.PrefabPath);
			if (next.Key == null) return;
			_waiting.Remove(next);
			Add(next.Key, true, next.Value);
		}

		public void CloseAll()
		{
			for (Prune(); _stack.Count > 0; Prune()) Close(_stack[_stack.Count - 1].handle);
		}

		/// <summary>The scene object popups are put under, made in the active scene when it has none.</summary>
		Transform Root()
		{
			var root = GameObject.Find(RootName);
			if (root == null) root = new GameObject(RootName);
			return root.transform;
		}

		/// <summary>Forgets popups destroyed with their scene.</summary>
		void Prune()
		{
			for (int i = _stack.Count - 1; i >= 0; i--)
				if (_stack[i].popup == null)
				{
					var handle = _stack[i].handle;
					_stack.RemoveAt(i);
					handle.OnClosed();
				}
		}
	}

	/// <summary>A screen or popup that may take the back button.</summary>
	public interface IBackButtonListener
	{
		/// <summary>True when the press was handled; else it goes on to the listener below.</summary>
		bool HandleBackButtonPress();
		void SubscribeToBackButtonEvent();
		void UnSubscribeFromBackButtonEvent();
	}

	public interface IBackButtonService
	{
		void AddListener(IBackButtonListener listener);
		void RemoveListener(IBackButtonListener listener);
		/// <summary>Hands a back press to the listeners, the last added first; true when one handled it.</summary>
		bool HandleBackButtonPress();
	}

	/// <summary>The back button (Escape): its press goes to the listener on top of the stack.</summary>
	public class BackButtonService : MonoBehaviour, IBackButtonService
	{
		readonly List<IBackButtonListener> _listeners = new List<IBackButtonListener>();

		public void AddListener(IBackButtonListener listener)
		{
			if (listener == null) return;
			_listeners.Remove(listener);
			_listeners.Add(listener);
		}

		public void RemoveListener(IBackButtonListener listener) { _listeners.Remove(listener); }

		public bool HandleBackButtonPress()
		{
			Prune();
			foreach (var listener in _listeners.AsEnumerable().Reverse().ToList())
			{
				var behaviour = listener as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
				if (listener.HandleBackButtonPress()) return true;
			}
			return false;
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape)) HandleBackButtonPress();
		}

		void Prune()
		{
			_listeners.RemoveAll(l => l is UnityEngine.Object && (UnityEngine.Object)l == null);
		}
	}

	/// <summary>What a general dialog shows.</summary>
	public class GeneralDialogData
	{
		public string title = string.Empty;
		public string message = string.Empty;
		public List<string> buttons = new List<string>();
		/// <summary>Called with the index of the button pressed (-1 when the dialog is dismissed).</summary>
		public Action<int> onResult;
	}

	public interface IGeneralDialogService
	{
		/// <summary>Opens a dialog with a message and buttons, answering the index of the button pressed.</summary>
		RSG.IPromise<int> ShowDialog(string title, string message, params string[] buttons);
	}

	/// <summary>Shows messages in the dialog popup (Resources/Prefabs/Popup/GeneralDialog, a GeneralDialogView); logs them as well.</summary>
	public class GeneralDialogService : IGeneralDialogService
	{
		public const string DialogPath = "Prefabs/Popup/GeneralDialog";

		[Inject]
		public IModalityManager modalityManager { get; set; }

		public RSG.IPromise<int> ShowDialog(string title, string message, params string[] buttons)
		{
			var promise = new RSG.Promise<int>();
			Debug.Log("Dialog: " + title + ": " + message);
			var data = new GeneralDialogData { title = title ?? string.Empty, message = message ?? string.Empty, buttons = (buttons != null && buttons.Length > 0 ? buttons : new[] { "OK" }).ToList() };
			var handle = new AppModalHandle<GeneralDialogData>(DialogPath, data, IModalMaskType.Masked);
			data.onResult = index =>
			{
				if (promise.CurState != RSG.PromiseState.Pending) return;
				promise.Resolve(index);
				if (handle.IsOpen) modalityManager.Close(handle);
			};
			handle.CloseHandlerEvent += () => data.onResult(-1);
			modalityManager.Add(handle, false, true);
			if (!handle.IsOpen) promise.Resolve(-1);
			return promise;
		}
	}

	/// <summary>The general dialog popup's script: shows the dialog data and answers the button pressed.</summary>
	public class GeneralDialogView : BaseModalView, IBackButtonListener, IModalDataReceiver<GeneralDialogData>
	{
		public GeneralDialogData Data { get; private set; }

		public void SetData(GeneralDialogData data) { Data = data; }

		public void OnButtonPressed(int index)
		{
			if (Data != null && Data.onResult != null) Data.onResult(index);
		}

		public override bool HandleBackButtonPress()
		{
			OnButtonPressed(-1);
			return true;
		}
	}
}
