/*
 * Declares named channels, each created with a string-to-string handler, checked open by name, and
 * sent messages that return string replies.
 */
namespace ZendaZa
{
    public interface IMessages
    {
        void CreateChannel(string channelName, System.Func<string, string> handler);
        bool IsChannelOpen(string channelName);
        string SendMessage(string channelName, string message);
    }
}
