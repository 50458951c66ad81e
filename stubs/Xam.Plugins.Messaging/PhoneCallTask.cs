// Stands in for Plugin.Messaging.IPhoneCallTask and its platform implementation (Xam.Plugins.Messaging).
namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number, string name = null);
    }

    class PhoneCallTask : IPhoneCallTask
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            // This only passes the number to Show; the library opens the dialer.
            CrossMessaging.Show("call: " + number);
        }
    }
}
