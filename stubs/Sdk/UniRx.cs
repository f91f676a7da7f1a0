// Stand-in for UniRx (Reactive Extensions for Unity): the members the game calls. The operators hand
// on to System.Reactive; EveryUpdate, ObserveOnMainThread, AddTo and AsAsyncOperationObservable tie
// them to the stand-in's frame loop.
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Maps the UniRx calls the game makes onto System.Reactive. EveryUpdate hands every caller one
    /// shared internal subject.
    /// </summary>
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public static class Observable
    {
        internal static readonly Subject<long> updates = new Subject<long>();

        public static IObservable<long> EveryUpdate()
        {
            return updates;
        }

        public static IObservable<Unit> Start(Action action)
        {
            return Rx.Select(Rx.Start(action, System.Reactive.Concurrency.TaskPoolScheduler.Default), _ => Unit.Default);
        }

        public static IObservable<T> Start<T>(Func<T> function)
        {
            return Rx.Start(function, System.Reactive.Concurrency.TaskPoolScheduler.Default);
        }

        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return Rx.Select(Rx.Zip(sources.Select(s => Rx.LastAsync(s))), list => list.ToArray());
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Rx.Create<T>(o => source.Subscribe(x => Engine.Post(() => o.OnNext(x)), e => Engine.Post(() => o.OnError(e)), () => Engine.Post(o.OnCompleted)));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return ObservableExtensions.Subscribe(source, onNext);
        }

        public static IObservable<AsyncOperation> AsAsyncOperationObservable(this AsyncOperation operation)
        {
            return Rx.Create<AsyncOperation>(o =>
            {
                Action<AsyncOperation> done = op =>
                {
                    o.OnNext(op);
                    o.OnCompleted();
                };
                // An operation that is already done completes a new subscriber at once; otherwise
                // the completed event does it.
                if (operation.isDone)
                    done(operation);
                else
                    operation.completed += done;
                return Disposable.Create(() => operation.completed -= done);
            });
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            Engine.DisposeWith(component.gameObject, disposable);
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    internal static class NamespaceMarker
    {
    }
}
