// Stand-in for the promise library (RSG): promises that really resolve, reject and chain. A handler
// runs at once when its promise has already settled; a rejection skips the Then steps to the next
// Catch; an exception thrown by a handler rejects the promise that handler returns.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
	public enum PromiseState { Pending, Rejected, Resolved }

	public interface IPromise
	{
		/// <summary>
		/// Resolve sits on IPromise in this stub; in RSG, IPromise has no Resolve, and Resolve
		/// belongs to the separate IPendingPromise interface.
		/// </summary>
		void Resolve();
		IPromise Then(Action onResolved);
		IPromise Then(Func<IPromise> onResolved);
		IPromise<T> Then<T>(Func<IPromise<T>> onResolved);
		IPromise Then(Action onResolved, Action<Exception> onRejected);
		IPromise Catch(Action<Exception> onRejected);
		void Done();
		void Done(Action onResolved);
	}

	public interface IPromise<T>
	{
		IPromise Then(Action<T> onResolved);
		IPromise Then(Func<T, IPromise> onResolved);
		IPromise<TConvert> Then<TConvert>(Func<T, IPromise<TConvert>> onResolved);
		IPromise<TConvert> Then<TConvert>(Func<T, TConvert> transform);
		IPromise<T> Catch(Action<Exception> onRejected);
		void Done();
		void Done(Action<T> onResolved);
	}

	/// <summary>What both kinds of promise share: the state and the callbacks waiting on it.</summary>
	public abstract class PromiseBase<TValue>
	{
		readonly List<Action<TValue>> _resolved = new List<Action<TValue>>();
		readonly List<Action<Exception>> _rejected = new List<Action<Exception>>();
		TValue _value;
		Exception _error;

		public PromiseState CurState { get; private set; }

		protected void Settle(Action<TValue> onResolved, Action<Exception> onRejected)
		{
			if (CurState == PromiseState.Resolved) onResolved(_value);
			else if (CurState == PromiseState.Rejected) onRejected(_error);
			else
			{
				_resolved.Add(onResolved);
				_rejected.Add(onRejected);
			}
		}

		protected void ResolveWith(TValue value)
		{
			if (CurState != PromiseState.Pending)
				throw new InvalidOperationException("A promise can be resolved only while pending; it is " + CurState);
			_value = value;
			CurState = PromiseState.Resolved;
			var handlers = _resolved.ToList();
			Clear();
			foreach (var handler in handlers) handler(value);
		}

		public void Reject(Exception ex)
		{
			if (CurState != PromiseState.Pending)
				throw new InvalidOperationException("A promise can be rejected only while pending; it is " + CurState);
			_error = ex;
			CurState = PromiseState.Rejected;
			var handlers = _rejected.ToList();
			Clear();
			foreach (var handler in handlers) handler(ex);
		}

		void Clear()
		{
			_resolved.Clear();
			_rejected.Clear();
		}

		/// <summary>Runs a handler and settles the next promise by its outcome.</summary>
		protected static void Guard(Action handler, Action<Exception> reject)
		{
			try { handler(); }
			catch (Exception ex) { reject(ex); }
		}

		/// <summary>
		/// This stub writes an unhandled rejection from Done to the error console; RSG instead
		/// raises its static Promise.UnhandledException event for listeners.
		/// </summary>
		protected static void Unhandled(Exception ex)
		{
			Console.Error.WriteLine("Unhandled promise rejection: " + ex);
		}
	}

	public class Promise : PromiseBase<object>, IPromise
	{
		public Promise() { }

		public Promise(Action<Action, Action<Exception>> resolver)
		{
			Guard(() => resolver(Resolve, Reject), Reject);
		}

		public void Resolve() { ResolveWith(null); }

		public static IPromise Resolved()
		{
			var promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public static IPromise Rejected(Exception ex)
		{
			var promise = new Promise();
			promise.Reject(ex);
			return promise;
		}

		/// <summary>Resolves once every promise has resolved; rejects with the first rejection.</summary>
		public static IPromise All(params IPromise[] promises) { return All((IEnumerable<IPromise>)promises); }

		public static IPromise All(IEnumerable<IPromise> promises)
		{
			var list = promises.ToList();
			var result = new Promise();
			int left = list.Count;
			if (left == 0) result.Resolve();
			foreach (var p in list)
				p.Then(() => { if (--left == 0 && result.CurState == PromiseState.Pending) result.Resolve(); },
					ex => { if (result.CurState == PromiseState.Pending) result.Reject(ex); });
			return result;
		}

		public IPromise Then(Action onResolved) { return Then(onResolved, null); }

		public IPromise Then(Action onResolved, Action<Exception> onRejected)
		{
			var next = new Promise();
			Settle(_ => Guard(() => { onResolved(); next.Resolve(); }, next.Reject),
				ex =>
				{
					if (onRejected == null) next.Reject(ex);
					else Guard(() => { onRejected(ex); next.Resolve(); }, next.Reject);
				});
			return next;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			var next = new Promise();
			Settle(_ => Guard(() => onResolved().Then(next.Resolve, next.Reject), next.Reject), next.Reject);
			return next;
		}

		public IPromise<T> Then<T>(Func<IPromise<T>> onResolved)
		{
			var next = new Promise<T>();
			Settle(_ => Guard(() => onResolved().Then(v => next.Resolve(v)).Catch(next.Reject), next.Reject), next.Reject);
			return next;
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			var next = new Promise();
			Settle(_ => next.Resolve(), ex => Guard(() => { onRejected(ex); next.Resolve(); }, next.Reject));
			return next;
		}

		public void Done() { Settle(_ => { }, Unhandled); }

		public void Done(Action onResolved) { Then(onResolved).Catch(Unhandled); }
	}

	public class Promise<T> : PromiseBase<T>, IPromise<T>
	{
		public Promise() { }

		public Promise(Action<Action<T>, Action<Exception>> resolver)
		{
			Guard(() => resolver(Resolve, Reject), Reject);
		}

		public void Resolve(T value) { ResolveWith(value); }

		public static IPromise<T> Resolved(T value)
		{
			var promise = new Promise<T>();
			promise.Resolve(value);
			return promise;
		}

		public static IPromise<T> Rejected(Exception ex)
		{
			var promise = new Promise<T>();
			promise.Reject(ex);
			return promise;
		}

		public IPromise Then(Action<T> onResolved)
		{
			var next = new Promise();
			Settle(v => Guard(() => { onResolved(v); next.Resolve(); }, next.Reject), next.Reject);
			return next;
		}

		public IPromise Then(Func<T, IPromise> onResolved)
		{
			var next = new Promise();
			Settle(v => Guard(() => onResolved(v).Then(next.Resolve, next.Reject), next.Reject), next.Reject);
			return next;
		}

		public IPromise<TConvert> Then<TConvert>(Func<T, IPromise<TConvert>> onResolved)
		{
			var next = new Promise<TConvert>();
			Settle(v => Guard(() => onResolved(v).Then(r => next.Resolve(r)).Catch(next.Reject), next.Reject), next.Reject);
			return next;
		}

		public IPromise<TConvert> Then<TConvert>(Func<T, TConvert> transform)
		{
			var next = new Promise<TConvert>();
			Settle(v => Guard(() => next.Resolve(transform(v)), next.Reject), next.Reject);
			return next;
		}

		public IPromise<T> Catch(Action<Exception> onRejected)
		{
			var next = new Promise<T>();
			Settle(next.Resolve, ex => Guard(() => { onRejected(ex); next.Resolve(default(T)); }, next.Reject));
			return next;
		}

		public void Done() { Settle(_ => { }, Unhandled); }

		public void Done(Action<T> onResolved) { Then(onResolved).Catch(Unhandled); }
	}
}
