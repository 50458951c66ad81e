// Stands in for Acr.UserDialogs.UserDialogs and IUserDialogs: the busy indicator, which the device shows.
using System;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        /// <summary>
        /// Set by the device: receives a text when a loading dialog is shown and when it is hidden.
        /// Unset, the texts go to the console.
        /// </summary>
        public static Action<string> Show = text => Console.Out.WriteLine(text);

        public static IUserDialogs Instance { get; } = new DeviceDialogs();

        private class DeviceDialogs : IUserDialogs
        {
            public IProgressDialog Loading(string title)
            {
                return new ProgressDialog(title);
            }
        }
    }

    public interface IUserDialogs
    {
        /// <summary>
        /// Shows a modal busy indicator with the title until the dialog returned is hidden.
        /// </summary>
        IProgressDialog Loading(string title);
    }
}
