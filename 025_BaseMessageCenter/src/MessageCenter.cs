/*
 * Routes messages to handlers by a string type key, through one shared instance. Subscribe stores
 * one combined delegate per type. Publish records the message as the latest for its type and
 * queues that type's handlers on the WPF application dispatcher. Unsubscribe removes a handler and
 * drops the key once no handlers remain. Handlers run later on the dispatcher thread, not on the
 * publishing thread.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Log = Brireria.Base.Log;

namespace Base.MessageCenter
{
    public class MessageCenter
    {
        private static MessageCenter _instance;
        /// <summary>
        /// Holds one multicast delegate per message type; adding a handler stores a new combined
        /// delegate rather than changing the old one.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventHandler<MessageEventArgs>> _messageHandlerDict = new ConcurrentDictionary<string, EventHandler<MessageEventArgs>>();
        /// <summary>
        /// Keeps the latest message for each type, whether or not anyone was subscribed when it was
        /// published, so sticky subscribers can get it later.
        /// </summary>
        private readonly ConcurrentDictionary<string, MessageEventArgs> _lasterMessageDict = new ConcurrentDictionary<string, MessageEventArgs>();

        private static readonly object ObjLock = new object();

        /// <summary>
        /// 获取单实例
        /// </summary>
        public static MessageCenter Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // The second null check inside the lock stops two threads that both saw null from
                // creating separate instances.
                lock (ObjLock)
                {
                    if (_instance == null) _instance = new MessageCenter();
                }

                return _instance;
            }
        }

        public void Subscribe(string messageType, EventHandler<MessageEventArgs> eventHandler, bool isStick = false,
            DispatcherPriority priority = DispatcherPriority.DataBind)
        {
            if (eventHandler == null)
            {
                throw new ArgumentNullException(nameof(eventHandler), "Event handler cannot be null.");
            }

            // The replay is queued on the dispatcher, so the handler gets the stored message after
            // this call returns, not during it.
            if (isStick && _lasterMessageDict.TryGetValue(messageType, out var lastMessage))
            {
                Application.Current.Dispatcher.InvokeAsync(() => { eventHandler(this, lastMessage); }, priority);
            }


            _messageHandlerDict.TryGetValue(messageType, out var existingHandler);
            if (existingHandler == null)
            {
                _messageHandlerDict[messageType] = eventHandler; 
            }
            else
            { 
                // A handler already in the invocation list is not added twice; for example,
                // subscribing the same instance method twice still leaves it called once per
                // publish.
                if (!existingHandler.GetInvocationList().Contains(eventHandler))
                {
                    _messageHandlerDict[messageType] += eventHandler;
                }
            }
        }

        public void Unsubscribe(string messageType, EventHandler<MessageEventArgs> eventHandler)
        {
            if (eventHandler == null)
            {
                throw new ArgumentNullException(nameof(eventHandler), "Event handler cannot be null.");
            }

            if (!_messageHandlerDict.TryGetValue(messageType, out var existingHandler))
            {
                return;
            }

            if (existingHandler == null)
            {
                return;
            }

            // Delegate.Remove returns null when the removed handler was the only one, and that
            // null is what drops the key below.
            var newHandler = (EventHandler<MessageEventArgs>)Delegate.Remove(existingHandler, eventHandler);
            if (newHandler == null)
            {
                _messageHandlerDict.TryRemove(messageType, out _);
            }
            else
            {
                _messageHandlerDict[messageType] = newHandler;
            }
            Log.NLogHelper.LogDebug("取消订阅消息成功，消息名称：" + messageType);
        }
        public void Publish(object sender, MessageEventArgs message,
            DispatcherPriority priority = DispatcherPriority.DataBind)
        {
            var messageType = message.MessageType;
            _lasterMessageDict.TryRemove(messageType, out _);
            _lasterMessageDict[messageType] = message;

            if (!_messageHandlerDict.TryGetValue(messageType, out var existingHandler))
            {
                return;
            }

            try
            {
                // The delegate read above is captured here, so handlers subscribed or removed
                // after this point do not change this dispatch.
                Application.Current.Dispatcher.InvokeAsync(() => { existingHandler?.Invoke(null, message); }, priority);
            }
            catch (Exception e)
            {
                Log.NLogHelper.LogError("发布消息失败，消息名称：" + messageType,  e);
            }
            
        }
    }
}
