// Stands in for Plugin.Messaging.CrossMessaging and IMessaging (Xam.Plugins.Messaging): phone calls and SMS,
// which the device carries out.
using System;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        /// <summary>
        /// Set by the device: receives the number called, or the SMS recipient and text.
        /// Unset, they go to the console.
        /// </summary>
        public static Action<string> Show = text => Console.Out.WriteLine(text);

        public static bool IsSupported => true;

        public static IMessaging Current { get; } = new Messaging();

        private class Messaging : IMessaging
        {
            public IPhoneCallTask PhoneDialer { get; } = new PhoneCallTask();

            public ISmsTask SmsMessenger { get; } = new SmsTask();
        }
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }

        ISmsTask SmsMessenger { get; }
    }
}
