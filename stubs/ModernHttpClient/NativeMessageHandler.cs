// Replacement of ModernHttpClient's NativeMessageHandler for running EltaTo off-device: a plain
// HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
	public class NativeMessageHandler : HttpClientHandler
	{
	}
}
