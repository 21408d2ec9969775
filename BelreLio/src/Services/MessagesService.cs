using System;
using System.Collections.Generic;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Named message channels within the program: a message sent to a channel is answered by the
    /// handler that created it.
    /// </summary>
    public class MessagesService : IMessages
    {
        private static readonly SortedList<string, Func<string, string>> channels = new SortedList<string, Func<string, string>>();

        public void CreateChannel(string channelName, Func<string, string> handler)
        {
            lock (channels)
                channels[channelName] = handler;
        }

        public bool IsChannelOpen(string channelName)
        {
            lock (channels)
                return channels.ContainsKey(channelName);
        }

        public string SendMessage(string channelName, string message)
        {
            Func<string, string> handler;
            lock (channels)
            {
                if (!channels.TryGetValue(channelName, out handler))
                    throw new InvalidOperationException("No channel named " + channelName);
            }
            return handler(message);
        }
    }
}
