// Stands in for Plugin.Messaging.ISmsTask and its platform implementation (Xam.Plugins.Messaging).
namespace Plugin.Messaging
{
    public interface ISmsTask
    {
        bool CanSendSms { get; }

        void SendSms(string recipient = null, string message = null);
    }

    class SmsTask : ISmsTask
    {
        public bool CanSendSms => true;

        public void SendSms(string recipient = null, string message = null)
        {
            // This only passes the text to Show; the library opens the messaging app.
            CrossMessaging.Show("SMS to " + recipient + ": " + message);
        }
    }
}
