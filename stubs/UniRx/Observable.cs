// Stand-in for UniRx (operators, coroutine observables, ToUniTask): delegates to System.Reactive.Linq;
// coroutines run on the engine stand-in's frames through UnityEngine.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using Rx = System.Reactive.Linq.Observable;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            FromCoroutineCore<Unit>(_ => coroutine());

        public static IObservable<Unit> FromCoroutine(Func<IObserver<Unit>, IEnumerator> coroutine) =>
            FromCoroutineCore(coroutine);

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) =>
            FromCoroutineCore(coroutine);

        /// <summary>
        /// Runs as an ordinary coroutine here, so yield instructions are honoured; UniRx's micro
        /// coroutine treats every yield as one frame.
        /// </summary>
        public static IObservable<Unit> FromMicroCoroutine(Func<IObserver<Unit>, IEnumerator> coroutine) =>
            FromCoroutineCore(coroutine);

        // Each subscription starts its own coroutine (it runs to its first yield at once). It ends with the
        // coroutine's end (OnCompleted), or earlier when the coroutine ends its observer; an exception thrown by
        // the coroutine becomes OnError; disposing the subscription stops the coroutine.
        static IObservable<T> FromCoroutineCore<T>(Func<IObserver<T>, IEnumerator> factory) =>
            Rx.Create<T>(observer =>
            {
                var state = new CoroutineObserver<T>(observer);
                var routine = UnityEngine.Host.StartCoroutine(Run(factory(state), state));
                return RxDisposable.Create(() =>
                {
                    state.Stopped = true;
                    if (routine != null) UnityEngine.Host.StopCoroutine(routine);
                });
            });

        static IEnumerator Run<T>(IEnumerator inner, CoroutineObserver<T> state)
        {
            while (true)
            {
                if (state.Done || state.Stopped) yield break;
                bool moved;
                try { moved = inner.MoveNext(); }
                catch (Exception e)
                {
                    if (!state.Done && !state.Stopped) state.OnError(e);
                    yield break;
                }
                if (state.Done || state.Stopped) yield break;
                if (!moved) break;
                yield return inner.Current;
            }
            state.OnCompleted();
        }

        sealed class CoroutineObserver<T> : IObserver<T>
        {
            readonly IObserver<T> target;
            public bool Done, Stopped;
            public CoroutineObserver(IObserver<T> target) { this.target = target; }
            public void OnNext(T value) { if (!Done && !Stopped) target.OnNext(value); }
            public void OnError(Exception error) { if (Done || Stopped) return; Done = true; target.OnError(error); }
            public void OnCompleted() { if (Done || Stopped) return; Done = true; target.OnCompleted(); }
        }

        // Scheduler whose timers come back on the frame thread (the host's SynchronizationContext).
        internal static IScheduler FrameScheduler() => new SynchronizationContextScheduler(UnityEngine.Host.Context);
    }

    public static class UniRxObservableExtensions
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) =>
            Rx.Do(source, _ => { }, onError);

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) =>
            Rx.Do(source, _ => { }, onCompleted);

        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() => { onSubscribe(); return source; });

        // onCancel runs when the subscription is disposed before the source completed or failed
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) =>
            Rx.Create<T>(observer =>
            {
                var finished = false;
                var inner = source.Subscribe(
                    observer.OnNext,
                    e => { finished = true; observer.OnError(e); },
                    () => { finished = true; observer.OnCompleted(); });
                return RxDisposable.Create(() =>
                {
                    if (!finished) { finished = true; onCancel(); }
                    inner.Dispose();
                });
            });

        // the timeout fires on the frame thread
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Defer(() => Rx.Timeout(source, dueTime, Observable.FrameScheduler()));

        // delivers on the frame thread
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.ObserveOn(source, UnityEngine.Host.Context);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);

        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources) => Rx.Concat(sources);

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // finishes with the last value (default if none) when the source completes; faults on error
        public static Task<T> ToUniTask<T>(this IObservable<T> source)
        {
            var tcs = new TaskCompletionSource<T>();
            var last = default(T);
            source.Subscribe(v => last = v, e => tcs.TrySetException(e), () => tcs.TrySetResult(last));
            return tcs.Task;
        }
    }
}
