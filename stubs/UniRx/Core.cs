// Stand-in for UniRx (core types): Unit, CompositeDisposable, ReactiveProperty, ReactiveCollection, MessageBroker.
// Built over System.Reactive's subjects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public sealed class CompositeDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public void Add(IDisposable item)
        {
            if (item == null) return;
            items.Add(item);
        }

        // disposes what it holds and stays usable
        public void Clear()
        {
            var old = items.ToArray();
            items.Clear();
            foreach (var d in old) d.Dispose();
        }
    }

    // Emits the current value to each new subscriber, then every change of Value.
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly Subject<T> changed = new Subject<T>();
        T value;

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var d = changed.Subscribe(observer);
            observer.OnNext(value);
            return d;
        }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public struct CollectionAddEvent<T> { }
    public struct CollectionRemoveEvent<T> { }

    public class ReactiveCollection<T> : Collection<T>
    {
        readonly Subject<CollectionAddEvent<T>> added = new Subject<CollectionAddEvent<T>>();
        readonly Subject<CollectionRemoveEvent<T>> removed = new Subject<CollectionRemoveEvent<T>>();

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added.OnNext(new CollectionAddEvent<T>());
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            removed.OnNext(new CollectionRemoveEvent<T>());
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => added;
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => removed;
    }

    public class MessageBroker
    {
        public static readonly MessageBroker Default = new MessageBroker();
        readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        Subject<T> Get<T>()
        {
            if (!subjects.TryGetValue(typeof(T), out var s))
                subjects[typeof(T)] = s = new Subject<T>();
            return (Subject<T>)s;
        }

        public void Publish<T>(T message) => Get<T>().OnNext(message);
        public IObservable<T> Receive<T>() => System.Reactive.Linq.Observable.AsObservable(Get<T>());

        // not a UniRx call src makes: lets a host drop old subscribers for a fresh start in the same process
        public void Clear() => subjects.Clear();
    }
}

namespace UniRx.Async
{
    // marker: src imports this namespace (UniTask lives in UniRx here: ToUniTask returns a Task)
    internal static class AsyncNamespaceMarker { }
}

namespace UniRx.Triggers
{
    // marker: src imports this namespace
    internal static class TriggersNamespaceMarker { }
}
