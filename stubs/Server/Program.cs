// Replacement of the app's web API for running EltaTo off-device: starts ServerHost by hand, e.g.
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data DIR]
using System;
using System.IO;
using System.Threading.Tasks;

namespace EltaTo.Server
{
	static class Program
	{
		static async Task Main(string[] args)
		{
			string url = "http://127.0.0.1:5080";
			string data = Environment.GetEnvironmentVariable("SERVER_DATA");
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--urls")
					url = args[++i];
				else if (args[i] == "--data")
					data = args[++i];
			}
			if (string.IsNullOrWhiteSpace(data))
				data = Path.Combine(Path.GetTempPath(), "eltato-server");

			await using var host = await ServerHost.StartAsync(data, url);
			Console.WriteLine("EltaTo server listening on " + host.BaseUrl + " (data: " + data + ")");
			await host.WaitForShutdownAsync();
		}
	}
}
