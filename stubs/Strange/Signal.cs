// Stand-in for the IoC library (strange): signals. A signal really calls its listeners, each added
// once, and its one-shot listeners once; the command binder hooks in to run commands on dispatch.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
	public class BaseSignal
	{
		// Listeners of the command binder, handed every dispatch's arguments.
		internal event Action<object[]> CommandListener;

		/// <summary>The argument types of the signal, in dispatch order.</summary>
		public List<Type> GetTypes()
		{
			for (var t = GetType(); t != typeof(BaseSignal); t = t.BaseType)
				if (t.IsGenericType && t.Name.StartsWith("Signal`")) return new List<Type>(t.GetGenericArguments());
			return new List<Type>();
		}

		protected void DispatchToCommands(object[] args)
		{
			if (CommandListener != null) CommandListener(args);
		}
	}

	/// <summary>The listener lists every signal shares, whatever its arguments.</summary>
	public abstract class BaseSignal<TAction> : BaseSignal where TAction : Delegate
	{
		TAction _listener, _once;

		public void AddListener(TAction callback) { _listener = AddUnique(_listener, callback); }
		public void AddOnce(TAction callback) { _once = AddUnique(_once, callback); }
		public void RemoveListener(TAction callback)
		{
			_listener = (TAction)Delegate.Remove(_listener, callback);
			_once = (TAction)Delegate.Remove(_once, callback);
		}
		public void RemoveAllListeners() { _listener = null; _once = null; }

		protected void Raise(Action<TAction> call, params object[] args)
		{
			var listener = _listener;
			var once = _once;
			_once = null;
			if (listener != null) call(listener);
			if (once != null) call(once);
			DispatchToCommands(args);
		}

		static TAction AddUnique(TAction listeners, TAction callback)
		{
			if (listeners != null && Array.IndexOf(listeners.GetInvocationList(), callback) >= 0) return listeners;
			return (TAction)Delegate.Combine(listeners, callback);
		}
	}

	public class Signal : BaseSignal<Action>
	{
		public void Dispatch() { Raise(l => l()); }
	}

	public class Signal<T> : BaseSignal<Action<T>>
	{
		public void Dispatch(T a) { Raise(l => l(a), a); }
	}

	public class Signal<T, U> : BaseSignal<Action<T, U>>
	{
		public void Dispatch(T a, U b) { Raise(l => l(a, b), a, b); }
	}

	public class Signal<T, U, V> : BaseSignal<Action<T, U, V>>
	{
		public void Dispatch(T a, U b, V c) { Raise(l => l(a, b, c), a, b, c); }
	}

	public class Signal<T, U, V, W> : BaseSignal<Action<T, U, V, W>>
	{
		public void Dispatch(T a, U b, V c, W d) { Raise(l => l(a, b, c, d), a, b, c, d); }
	}
}
