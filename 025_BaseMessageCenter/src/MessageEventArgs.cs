/*
 * Carries the type key that MessageCenter uses to pick handlers and the stored latest message,
 * plus the new data and an optional earlier value.
 */
using System;

namespace Base.MessageCenter
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string messageType, object data, object oldData = null)
        {
            MessageType = messageType;
            OldData = oldData;
            this.Data = data;
        }

        public string MessageType { get; }

        public object OldData { get; }

        public object Data { get; }
    }
}
