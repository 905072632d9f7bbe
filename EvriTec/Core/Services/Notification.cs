/*
 * Handlers register under a topic keyed by an interface type and a message type. Notify delivers
 * each message to every handler whose topic matches the runtime types of the sender and the
 * message. Each handler is stored with the SynchronizationContext that was current when it
 * registered, and it is called on that context, by Post by default or by Send when asked. The
 * topic list comes from the container, so every NotificationManager built there shares the same
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Unity;

namespace EvriTec.Core.Services
{
    /// <summary>
    /// TInterface does not appear in the parameters; it only selects the topic the handler is filed
    /// under.
    /// </summary>
    public delegate void NotifyHandler<TInterface,in TMessage>(object sender, TMessage message);

    public interface INotificationManager
    {
        void Notify<TMessage>(Object sender, TMessage message, bool synchronously = false);
        void RegisterInterest<TInterface, TMessage>(NotifyHandler<TInterface, TMessage> notifyHandler);
        void RemoveInterest<TInterface, TMessage>(NotifyHandler<TInterface, TMessage> notifyHandler);
        void RemoveInterest(object observer);
    }

    public class NotificationManager : INotificationManager
    {
        public class Topic
        {
            public Topic()
            {
                Callbacks = new List<Callback>();
            }

            public List<Callback> Callbacks { get; set; }
            public Type InterfaceType { get; set; }
            public Type MessageType { get; set; }
        }

        public struct Callback
        {
            public SynchronizationContext Context { get; set; }
            public Delegate EventListener { get; set; }
        };

        [Dependency("Topics")]
        public List<Topic> Topics { get; set; }

        public NotificationManager()
        {
        }

        public void RegisterInterest<TInterface, TMessage>(NotifyHandler<TInterface, TMessage> notifyHandler)
        {
            foreach (Topic topic in Topics)
            {
                if (topic.MessageType == typeof(TMessage) && topic.InterfaceType == typeof(TInterface))
                {
                    // With no current context, a plain SynchronizationContext is stored; its Post
                    // runs the handler on the thread pool, and its Send runs it inline on the
                    // notifying thread.
                    topic.Callbacks.Add(new Callback { Context = SynchronizationContext.Current ?? new SynchronizationContext(), EventListener = notifyHandler });
                    // Registering the same delegate twice adds two callbacks, so it is called
                    // twice for each matching message.
                    return;
                }
            }

            var newTopic = new Topic();

            newTopic.InterfaceType = typeof(TInterface);
            newTopic.MessageType = typeof(TMessage);

            newTopic.Callbacks.Add(new Callback { Context = SynchronizationContext.Current ?? new SynchronizationContext(), EventListener = notifyHandler });

            Topics.Add(newTopic);
        }

        public void RemoveInterest<TInterface,TMessage>(NotifyHandler<TInterface, TMessage> notifyHandler)
        {

            foreach (Topic topic in Topics)
            {
                // Matches the message type exactly but the interface type by assignability, and
                // removes only the first matching delegate, compared by target and method.
                if (topic.MessageType == typeof(TMessage) && topic.InterfaceType.IsAssignableFrom(typeof(TInterface)))
                {
                    var index = topic.Callbacks.FindIndex(x => x.EventListener == notifyHandler);
                    if (index != -1)
                    {
                        topic.Callbacks.RemoveAt(index);
                        return;
                    }
                }
            }
        }

        public void RemoveInterest(object observer)
        {
            foreach (Topic topic in Topics)
            {
                foreach (var callBack in topic.Callbacks.ToArray())
                {
                    // Matches delegates whose target is the observer, so every handler method on
                    // that object is dropped from every topic; static handlers have no target and
                    // are never matched.
                    if (callBack.EventListener.Target == observer)
                    {
                        topic.Callbacks.Remove(callBack);
                    }
                }
            }
        }

        private struct CallbackState
        {
            public Callback callback;
            public object sender;
            public object message;
        };

        public void Notify<TMessage>(Object sender, TMessage message, bool synchronously = false)
        {

            // Snapshots of Topics and Callbacks let handlers register or remove interest during
            // delivery without breaking these loops.
            foreach (Topic topic in Topics.ToArray())
            {
                // A handler registered for a base message type also receives derived messages, and
                // one registered for an interface receives senders that implement it. A null
                // sender or message throws here.
                if (topic.MessageType.IsAssignableFrom(message.GetType()) && topic.InterfaceType.IsAssignableFrom(sender.GetType()))
                {
                    foreach (Callback callback in topic.Callbacks.ToArray())
                    {
                        CallbackState state = new CallbackState { callback = callback, message = message, sender = sender };
                        SendOrPostCallback d = (s) =>
                            {
                                var callbackState = (CallbackState)s;
                                
                                // DynamicInvoke wraps any exception thrown by the handler in
                                // TargetInvocationException.
                                callbackState.callback.EventListener.DynamicInvoke(new[] { callbackState.sender, callbackState.message });
                            };

                        if (synchronously)
                        {
                            // Send blocks until the handler finishes on its context, while Post
                            // returns at once, so handlers may run after Notify has returned.
                            callback.Context.Send(d, state);
                        }
                        else
                        {
                            callback.Context.Post(d, state);
                        }
                    }
                }
            }
        }
    }
}
