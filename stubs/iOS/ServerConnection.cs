// Plain stand-in of the ServerConnection library's NetworkClient for running EltaTo off-device: answers from the machine's network state.
using System.Net.NetworkInformation;

namespace ServerConnection
{
	public class NetworkClient
	{
		public static bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
	}
}
