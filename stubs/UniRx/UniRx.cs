// Stand-in for the UniRx reactive library: Observable.EveryUpdate and Observable.Timer as System.IObservable<long>
// sources driven by the engine's frames (coroutines on a hidden host kept across scene loads), and the
// Subscribe(Action<T>) extension. Each subscription runs on its own; disposing it stops it.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0, 1, 2... once per frame, from the frame after the subscription.</summary>
        public static IObservable<long> EveryUpdate() => new FrameObservable(EveryUpdateCore);

        /// <summary>Emits 0 once after dueTime of game (scaled) time, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => new FrameObservable((observer, sub) => TimerCore(observer, sub, (float)dueTime.TotalSeconds));

        static IEnumerator EveryUpdateCore(IObserver<long> observer, Subscription sub)
        {
            long count = 0;
            while (true)
            {
                yield return null;
                if (sub.disposed) yield break;
                observer.OnNext(count++);
            }
        }

        static IEnumerator TimerCore(IObserver<long> observer, Subscription sub, float seconds)
        {
            float elapsed = 0f;
            do { yield return null; elapsed += Time.deltaTime; } while (elapsed < seconds && !sub.disposed);
            if (sub.disposed) yield break;
            observer.OnNext(0);
            if (!sub.disposed) observer.OnCompleted();
        }

        sealed class Subscription : IDisposable
        {
            public bool disposed;
            public void Dispose() => disposed = true;
        }

        sealed class FrameObservable : IObservable<long>
        {
            static RxHost s_host;
            readonly Func<IObserver<long>, Subscription, IEnumerator> _core;
            public FrameObservable(Func<IObserver<long>, Subscription, IEnumerator> core) { _core = core; }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                if (s_host == null)
                {
                    var go = new GameObject("UniRx") { hideFlags = HideFlags.HideAndDontSave };
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_host = go.AddComponent<RxHost>();
                }
                var sub = new Subscription();
                s_host.StartCoroutine(_core(observer, sub));
                return sub;
            }
        }

        sealed class RxHost : MonoBehaviour { }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new ActionObserver<T>(onNext));

        sealed class ActionObserver<T> : IObserver<T>
        {
            readonly Action<T> _onNext;
            public ActionObserver(Action<T> onNext) { _onNext = onNext; }
            public void OnNext(T value) => _onNext(value);
            public void OnError(Exception error) => Debug.LogException(error);
            public void OnCompleted() { }
        }
    }
}
