// Stand-in for UnityEngine.Network / NetworkPlayer (legacy networking): only this host's address,
// the setting LAN_ADDRESS, else the first non-loopback IPv4 address of an interface that is up, else 127.0.0.1.
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    /// <summary>
    /// Unity's NetworkPlayer also exposes port, guid and external address as read-only properties;
    /// here a writable ipAddress field is the only member.
    /// </summary>
    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public class Network
    {
        public static NetworkPlayer player
        {
            get
            {
                NetworkPlayer p = new NetworkPlayer();
                p.ipAddress = System.Environment.GetEnvironmentVariable("LAN_ADDRESS");
                if (!string.IsNullOrEmpty(p.ipAddress)) return p;
                p.ipAddress = "127.0.0.1";
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == OperationalStatus.Down || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (info.Address.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(info.Address))
                        {
                            p.ipAddress = info.Address.ToString();
                            return p;
                        }
                    }
                }
                return p;
            }
        }
    }
}
