// Stand-in for the promise library (RSG): a timer whose waits resolve as its Update is fed time.
using System;
using System.Collections.Generic;

namespace RSG
{
	public interface IPromiseTimer
	{
		IPromise WaitFor(float seconds);
		void Update(float deltaTime);
	}

	public class PromiseTimer : IPromiseTimer
	{
		readonly List<(float until, Promise promise)> _waits = new List<(float, Promise)>();
		float _time;

		public IPromise WaitFor(float seconds)
		{
			var promise = new Promise();
			_waits.Add((_time + seconds, promise));
			return promise;
		}

		public void Update(float deltaTime)
		{
			_time += deltaTime;
			var due = _waits.FindAll(w => w.until <= _time);
			_waits.RemoveAll(w => w.until <= _time);
			foreach (var wait in due) wait.promise.Resolve();
		}
	}
}
