// Stand-in for the Xam.Plugin.Connectivity package (not served): whether the machine has a
// network interface up, which a test may set.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        bool? isConnected;

        /// <summary>
        /// The machine's network state, unless a value was set; null goes back to the machine's.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected ?? NetworkInterface.GetIsNetworkAvailable(); }
            set { isConnected = value; }
        }
    }
}
