// Stand-in for UniRx (Reactive Extensions for Unity): a small working replacement of what the game calls. Timers run as
// coroutines on MainThreadDispatcher, a hidden GameObject that lives across scenes; AddTo disposes with the component's object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public enum FrameCountType { Update }

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new TimerObservable(() => new WaitForSeconds((float)dueTime.TotalSeconds));
        }

        /// <summary>
        /// This stub ignores the frame-count type and always waits that many Update frames, one
        /// yield of null each, while UniRx can also count FixedUpdate or end-of-frame steps.
        /// </summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return new TimerObservable(() => Frames(dueTimeFrameCount));
        }

        private static IEnumerator Frames(int count)
        {
            for (int i = 0; i < count; i++) yield return null;
        }

        private class TimerObservable : IObservable<long>
        {
            private readonly Func<object> _wait;
            public TimerObservable(Func<object> wait) { _wait = wait; }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                Subscription s = new Subscription();
                MainThreadDispatcher.StartCoroutine(Run(observer, s));
                return s;
            }

            private IEnumerator Run(IObserver<long> observer, Subscription s)
            {
                yield return _wait();
                if (s.Disposed) yield break;
                observer.OnNext(0);
                observer.OnCompleted();
            }
        }

        private class Subscription : IDisposable
        {
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observer<T>(onNext));
        }

        private class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;
            public Observer(Action<T> onNext) { _onNext = onNext; }
            public void OnNext(T value) { _onNext(value); }
            public void OnError(Exception error) { throw error; }
            public void OnCompleted() { }
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null) { disposable.Dispose(); return disposable; }
            ObservableDestroyTrigger trigger = gameObjectComponent.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObjectComponent.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.Disposables.Add(disposable);
            return disposable;
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly List<IDisposable> Disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (IDisposable d in Disposables) d.Dispose();
        }
    }

    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher _instance;

        public new static Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("MainThreadDispatcher");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<MainThreadDispatcher>();
            }
            return ((MonoBehaviour)_instance).StartCoroutine(routine);
        }
    }
}
