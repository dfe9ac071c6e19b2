// Device stand-in for Xamarin.Essentials' Connectivity, whose served build throws off a device:
// it reads this machine's network state through System.Net.NetworkInformation.
using System;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Xamarin.Essentials also has Unknown, Local and ConstrainedInternet.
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
        static Connectivity()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(ToAccess(e.IsAvailable)));
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess => ToAccess(NetworkInterface.GetIsNetworkAvailable());

        private static NetworkAccess ToAccess(bool available) => available ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
