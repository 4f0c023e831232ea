/*
 * Routes two-choice and image messages, published on MessageBroker, to the one UI handler of each
 * kind that is registered at the time. Each message runs its display coroutine as a command
 * through the CommandHandler, using the message's own ExecuteType. A handler registers only while
 * no handler of that kind is current and unregisters only while it is the current one. A display
 * coroutine raises an error if no handler is registered or the handler is already showing.
 * Otherwise it shows the message, emits it each frame until the handler reports it finished, and
 * then completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class MessageManager : IInitializable
{
    /// <summary>
    /// Payload for a prompt with two labelled choices. ExecuteType decides how the command is
    /// queued.
    /// </summary>
    public class TwoChoiceMessage
    {
        public string Message;
        public string ChoiceATitle;
        public Action ChoiceAAction;
        public string ChoiceBTitle;
        public Action ChoiceBAction;
        public CommandHandler.ExecuteType ExecuteType;
    }

    public class ImageMessage
    {
        public string Message;
        public Sprite sprite;
        public Action ClickAction;
        public CommandHandler.ExecuteType ExecuteType;
    }

    [Inject]
    private CommandHandler _ch;

    ITwoChoiceMessageHandler CurrentTwoChoiceMessageHandler;
    IImageMessageHandler CurrentImageMessageHandler;
    public void Initialize()
    {
        // FromCoroutine is lazy, so the display starts only when the CommandHandler subscribes to
        // the command. AsUnitObservable gives the CommandHandler a stream of Unit.
        MessageBroker.Default.Receive<TwoChoiceMessage>().Subscribe(message => 
        {
            _ch.ExecuteCommand(Observable.FromCoroutine<TwoChoiceMessage>(observer => ShowTwoChoiceMessage(observer, message)).AsUnitObservable(),message.ExecuteType);
        });

        MessageBroker.Default.Receive<ImageMessage>().Subscribe(message =>
        {
            _ch.ExecuteCommand(Observable.FromCoroutine<ImageMessage>(observer => ShowImageMessage(observer, message)).AsUnitObservable(), message.ExecuteType);
        });
    }

    public IEnumerator ShowTwoChoiceMessage(IObserver<TwoChoiceMessage> observer, TwoChoiceMessage message)
    {
        if (CurrentTwoChoiceMessageHandler == null)
        {
            // The error goes to the command's observable and nothing is shown.
            observer.OnError(new NullReferenceException("No Message Handler Subscribe"));
            yield break;
        }

        if (CurrentTwoChoiceMessageHandler.IsShowing())
        {
            observer.OnError(new NullReferenceException("Message Handler Already Acting"));
            yield break;
        }

        CurrentTwoChoiceMessageHandler.ShowMessage(message);

        // Polls IsFinish once per frame. The OnNext after the loop ensures at least one value even
        // when the handler finishes at once.
        while (!CurrentTwoChoiceMessageHandler.IsFinish())
        {
            observer.OnNext(message);
            yield return null;
        }

        observer.OnNext(message);
        observer.OnCompleted();
    }


    /// <summary>
    /// Follows the same pattern as ShowTwoChoiceMessage, using the image handler.
    /// </summary>
    public IEnumerator ShowImageMessage(IObserver<ImageMessage> observer, ImageMessage message)
    {
        if (CurrentImageMessageHandler == null)
        {
            observer.OnError(new NullReferenceException("No Message Handler Subscribe"));
            yield break;
        }

        if (CurrentImageMessageHandler.IsShowing())
        {
            observer.OnError(new NullReferenceException("Message Handler Already Acting"));
            yield break;
        }

        CurrentImageMessageHandler.ShowMessage(message);

        while (!CurrentImageMessageHandler.IsFinish())
        {
            observer.OnNext(message);
            yield return null;
        }

        observer.OnNext(message);
        observer.OnCompleted();
    }

    /// <summary>
    /// The first registered handler wins, and later calls are ignored until it is dropped.
    /// </summary>
    public void SetCurrentTwoChoiceMessageHandler(ITwoChoiceMessageHandler handler)
    {
        if (CurrentTwoChoiceMessageHandler == null)
        {
            CurrentTwoChoiceMessageHandler = handler;
        }
    }

    /// <summary>
    /// The reference check stops a stale handler from clearing a newer one.
    /// </summary>
    public void DropCurrentTwoChoiceMessageHandler(ITwoChoiceMessageHandler handler)
    {
        if (CurrentTwoChoiceMessageHandler == handler)
        {
            CurrentTwoChoiceMessageHandler = null;
        }
    }

    public void SetCurrentImageMessageHandler(IImageMessageHandler handler)
    {
        if (CurrentImageMessageHandler == null)
        {
            CurrentImageMessageHandler = handler;
        }
    }

    public void DropCurrentImageMessageHandler(IImageMessageHandler handler)
    {
        if (CurrentImageMessageHandler == handler)
        {
            CurrentImageMessageHandler = null;
        }
    }
}
