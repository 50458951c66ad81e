// Stands in for Xamarin.Essentials.Connectivity, NetworkAccess and ConnectivityChangedEventArgs: network access
// read from the machine's network interfaces. The back-office runs on this machine, so a loopback interface
// counts as access to it.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The library also has Unknown, Local and ConstrainedInternet; here None is the default.
    /// </summary>
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static EventHandler<ConnectivityChangedEventArgs> _connectivityChanged;

        private static NetworkAccess _lastAccess;

        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(networkInterface =>
                networkInterface.OperationalStatus == OperationalStatus.Up
                || (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    && networkInterface.OperationalStatus != OperationalStatus.Down))
                ? NetworkAccess.Internet
                : NetworkAccess.None;

        /// <summary>
        /// Raised when a change of the machine's addresses changes the access.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (_connectivityChanged == null)
                {
                    _lastAccess = NetworkAccess;
                    NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                }
                _connectivityChanged += value;
            }
            remove
            {
                _connectivityChanged -= value;
                if (_connectivityChanged == null)
                {
                    NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
                }
            }
        }

        /// <summary>
        /// Unlike the library, this fires only when the access changes, and it fires on the
        /// NetworkChange thread rather than the main thread.
        /// </summary>
        private static void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            var access = NetworkAccess;
            if (access != _lastAccess)
            {
                _lastAccess = access;
                _connectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
            }
        }
    }
}
