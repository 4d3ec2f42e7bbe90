// Replacement of the app's web API for running EltaTo off-device: an ASP.NET Core service on
// 127.0.0.1 that answers the app's POST requests from the data files in data/ and keeps users,
// saved receipts and uploaded logs in a writable data folder.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace EltaTo.Server
{
	public sealed class ServerHost : IAsyncDisposable
	{
		static readonly string DataFiles = Path.Combine(AppContext.BaseDirectory, "data");
		const double DefaultRadiusKm = 16;
		const double EarthRadiusKm = 6371;

		readonly WebApplication _app;
		readonly string _dataFolder;
		readonly object _lock = new object();
		readonly ConcurrentDictionary<string, (DateTime Expiration, string ProductId)> _adFree = new();

		/// <summary>The server's own address, e.g. http://127.0.0.1:41234, without a trailing slash.</summary>
		public string BaseUrl { get; private set; }

		ServerHost(string dataFolder, string url)
		{
			_dataFolder = dataFolder;
			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls(url);
			_app = builder.Build();
			_app.MapPost("/api/config/dcuber/{n:int}", (int n) => Json(Config()));
			_app.MapPost("/api/search", (HttpRequest request) => Search(request));
			_app.MapPost("/api/pharmacy", (HttpRequest request) => Pharmacy(request));
			_app.MapPost("/api/user", async (HttpRequest request) => User(request, await Body(request)));
			_app.MapPost("/api/transactions", async (HttpRequest request) => Transactions(await Body(request)));
			_app.MapPost("/api/log", async (HttpRequest request) => Log(await Body(request)));
			_app.MapPost("/api/validation", (HttpRequest request) => Validation(request));
		}

		/// <summary>Starts the server on a free loopback port.</summary>
		public static Task<ServerHost> StartAsync(string dataFolder) => StartAsync(dataFolder, "http://127.0.0.1:0");

		public static async Task<ServerHost> StartAsync(string dataFolder, string url)
		{
			if (new Uri(url).Host != "127.0.0.1")
				throw new ArgumentException("The server binds only to 127.0.0.1.", nameof(url));
			Directory.CreateDirectory(dataFolder);
			var host = new ServerHost(dataFolder, url);
			await host._app.StartAsync();
			host.BaseUrl = host._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
			return host;
		}

		/// <summary>The only way ad-free validation can answer valid: an in-process call, no endpoint.</summary>
		public void RegisterAdFree(string uuid, DateTime expiration, string productId) => _adFree[uuid] = (expiration, productId);

		internal Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

		public async ValueTask DisposeAsync()
		{
			await _app.StopAsync();
			await _app.DisposeAsync();
		}

		#region Endpoints

		/// <summary>The configuration template with every {base} replaced by this server's address.</summary>
		JsonNode Config() => JsonNode.Parse(File.ReadAllText(Path.Combine(DataFiles, "config.json")).Replace("{base}", BaseUrl));

		/// <summary>Drugs whose name holds the term (prefix matches first), then those whose description holds it, then the term itself as a link to the whole site's results; keys follow api.search.apiMapping.</summary>
		IResult Search(HttpRequest request)
		{
			var search = Config()["api"]["search"];
			var mapping = search["apiMapping"];
			var section = mapping["section"];
			// A web search may name its site ("term site: host"); every result is from this site.
			var term = Regex.Replace(request.Query[(string)search["parameter"]].ToString(), @"\bsite:\s*\S+", string.Empty).Trim();
			var names = new JsonArray();
			var related = new JsonArray();
			if (term.Length > 0)
			{
				var drugs = Data("drugs.json").AsArray().OrderBy(d => !((string)d["name"]).StartsWith(term, StringComparison.OrdinalIgnoreCase)).ThenBy(d => (string)d["name"]);
				foreach (var drug in drugs)
				{
					if (((string)drug["name"]).Contains(term, StringComparison.OrdinalIgnoreCase))
						names.Add(Item(mapping["item"], (string)drug["name"], (string)drug["description"], BaseUrl + (string)drug["page"], (string)drug["status"] ?? "marketed"));
					else if (((string)drug["description"]).Contains(term, StringComparison.OrdinalIgnoreCase))
						related.Add(Item(mapping["item"], (string)drug["name"], (string)drug["description"], BaseUrl + (string)drug["page"], (string)drug["status"] ?? "marketed"));
				}
			}
			var sections = new JsonArray();
			var count = names.Count + related.Count;
			if (count > 0)
			{
				var web = Config()["api"]["searchWeb"];
				var more = Item(mapping["item"], term, "Search the whole site", (string)web["url"] + "?" + (string)web["parameter"] + "=" + Uri.EscapeDataString(term), null);
				more[(string)mapping["item"]["auxiliaryLink"]] = true;
				foreach (var (heading, items) in new[] { ("Drugs", names), ("Related", related), ("More", new JsonArray(more)) })
					if (items.Count > 0)
						sections.Add(new JsonObject { [(string)section["heading"]] = heading, [(string)section["items"]] = items });
			}
			return Json(new JsonObject { [(string)mapping["query"]] = term, [(string)mapping["count"]] = count, [(string)section["results"]] = sections });
		}

		static JsonObject Item(JsonNode mapping, string title, string subtitle, string url, string status)
		{
			var item = new JsonObject { [(string)mapping["title"]] = title, [(string)mapping["subtitle"]] = subtitle, [(string)mapping["url"]] = url };
			if (status != null)
				item["status"] = status;
			return item;
		}

		/// <summary>Pharmacies within the radius (km) of the given coordinates or of the zip's centre, nearest first; distances in km.</summary>
		IResult Pharmacy(HttpRequest request)
		{
			var setting = Config()["api"]["searchPharmacy"];
			var mapping = setting["apiMapping"];
			var all = Data("pharmacies.json").AsArray();
			var response = new JsonObject { ["status"] = "ok", ["query"] = request.QueryString.Value?.TrimStart('?') ?? "", ["count"] = 0, [(string)mapping["results"]] = new JsonArray() };
			double latitude, longitude, radius = DefaultRadiusKm;
			if (request.Query.ContainsKey("radius") && (!TryNumber(request.Query["radius"], out radius) || radius <= 0))
				return Json(Status(response, "invalid radius"), 400);
			string zipName = ParameterName((string)setting["parameterZip"], 0);
			if (request.Query.ContainsKey(zipName))
			{
				var zip = request.Query[zipName].ToString().Trim();
				if (zip.All(char.IsDigit) && zip.Length > 0)
					zip = zip.PadLeft(5, '0');
				var inZip = all.Where(p => (string)p["zip"] == zip).ToList();
				if (inZip.Count == 0)
					return Json(Status(response, "zip not found"));
				latitude = inZip.Average(p => (double)p["latitude"]);
				longitude = inZip.Average(p => (double)p["longitude"]);
			}
			else if (!TryNumber(request.Query[ParameterName((string)setting["parameterLocation"], 0)], out latitude) || !TryNumber(request.Query[ParameterName((string)setting["parameterLocation"], 1)], out longitude) || Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180)
				return Json(Status(response, "missing or invalid location"), 400);
			string type = request.Query["type"];
			var found = all.Where(p => string.IsNullOrEmpty(type) || string.Equals((string)p["type"], type, StringComparison.OrdinalIgnoreCase))
				.Select(p => (Pharmacy: p, Distance: Distance(latitude, longitude, (double)p["latitude"], (double)p["longitude"])))
				.Where(p => p.Distance <= radius).OrderBy(p => p.Distance);
			var results = response[(string)mapping["results"]].AsArray();
			foreach (var (p, distance) in found)
			{
				var item = new JsonObject();
				foreach (var key in new[] { "name", "address1", "address2", "city", "state", "zip", "phone", "latitude", "longitude", "location" })
					item[(string)mapping[key]] = p[key == "location" ? "locationId" : key].DeepClone();
				item[(string)mapping["distance"]] = Math.Round(distance, 3);
				results.Add(item);
			}
			response["count"] = results.Count;
			response["searchLocation"] = new JsonObject { ["latitude"] = latitude, ["longitude"] = longitude, ["radius"] = radius, ["unit"] = "km" };
			return Json(response);
		}

		/// <summary>Get (no body: guid in the query) or update (JSON body holding the guid: merged into the stored user) of the user kept per guid.</summary>
		IResult User(HttpRequest request, JsonNode body)
		{
			var user = Config()["api"]["user"];
			var guidKey = ((string)user["userGuidValueMap"]).TrimStart('/');
			string guid = body is JsonObject ? (string)body[guidKey] : request.Query[guidKey].FirstOrDefault() ?? request.Query["/" + guidKey].FirstOrDefault();
			if (string.IsNullOrWhiteSpace(guid))
				return Json(new JsonObject { ["status"] = "missing " + guidKey }, 400);
			lock (_lock)
			{
				var users = Store("users.json");
				var stored = users[guid]?.AsObject() ?? new JsonObject { [guidKey] = guid };
				if (body is JsonObject update)
				{
					foreach (var pair in update)
						stored[pair.Key] = pair.Value?.DeepClone();
					users[guid] = stored;
					Save("users.json", users);
				}
				return Json(stored.DeepClone());
			}
		}

		/// <summary>Saves each valid receipt not saved before; a receipt is valid when it has a transaction id and a product id from appProducts.</summary>
		IResult Transactions(JsonNode body)
		{
			var config = Config();
			var setting = config["api"]["transaction"];
			var mapping = setting["resultApiMapping"];
			if (body?[(string)setting["transactionsParameter"]] is not JsonArray receipts)
				return Json(new JsonObject { ["status"] = "missing " + setting["transactionsParameter"] }, 400);
			var products = config["appProducts"].AsArray().Select(p => (string)p).ToHashSet();
			var uploadId = Guid.NewGuid().ToString("N");
			JsonArray valid = new(), invalid = new(), duplicates = new();
			lock (_lock)
			{
				var saved = Store("transactions.json");
				foreach (var receipt in receipts)
				{
					var transactionId = (string)receipt?["transactionId"] ?? "";
					if (transactionId.Length == 0 || !products.Contains((string)receipt["productId"] ?? ""))
						invalid.Add(transactionId);
					else if (saved.ContainsKey(transactionId))
						duplicates.Add(transactionId);
					else
					{
						saved[transactionId] = new JsonObject { ["uploadId"] = uploadId, ["os"] = body[(string)setting["osParameter"]]?.DeepClone(), ["savedAt"] = DateTime.UtcNow, ["receipt"] = receipt.DeepClone() };
						valid.Add(transactionId);
					}
				}
				Save("transactions.json", saved);
			}
			return Json(new JsonObject
			{
				[(string)mapping["transactionsSaved"]] = valid.Count,
				[(string)mapping["transactionsValid"]] = valid,
				[(string)mapping["transactionsInvalid"]] = invalid,
				[(string)mapping["duplicates"]] = duplicates,
				[(string)mapping["transactionId"]] = uploadId,
			});
		}

		/// <summary>Appends the JSON body as one line to log.txt.</summary>
		IResult Log(JsonNode body)
		{
			if (body == null)
				return Json(new JsonObject { ["status"] = "missing or invalid JSON body" }, 400);
			lock (_lock)
				File.AppendAllText(Path.Combine(_dataFolder, "log.txt"), body.ToJsonString(Plain) + Environment.NewLine);
			return Json(new JsonObject { ["status"] = "ok" });
		}

		/// <summary>Valid only for a uuid registered in-process whose expiration is still ahead.</summary>
		IResult Validation(HttpRequest request)
		{
			if (request.Query["service"] != "adfree")
				return Json(new JsonObject { ["valid"] = false, ["status"] = "unknown service" }, 400);
			var result = new JsonObject { ["valid"] = false };
			if (_adFree.TryGetValue(request.Query["uuid"].ToString(), out var adFree))
			{
				result["valid"] = adFree.Expiration.ToUniversalTime() > DateTime.UtcNow;
				result["expiration"] = adFree.Expiration.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
				result["productId"] = adFree.ProductId;
			}
			return Json(result);
		}

		#endregion

		#region Helpers

		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static IResult Json(JsonNode node, int status = 200) => Results.Content(node.ToJsonString(Plain), "application/json", null, status);

		static JsonObject Status(JsonObject response, string status)
		{
			response["status"] = status;
			return response;
		}

		/// <summary>The request body as JSON, or null when it is empty or not JSON.</summary>
		static async Task<JsonNode> Body(HttpRequest request)
		{
			var text = await new StreamReader(request.Body).ReadToEndAsync();
			try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
			catch (JsonException) { return null; }
		}

		static JsonNode Data(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(DataFiles, name)));

		JsonObject Store(string name)
		{
			var path = Path.Combine(_dataFolder, name);
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
		}

		void Save(string name, JsonObject store) => File.WriteAllText(Path.Combine(_dataFolder, name), store.ToJsonString());

		/// <summary>The query name that holds placeholder {index} in a format such as "latitude={0}&amp;longitude={1}".</summary>
		static string ParameterName(string format, int index) => Regex.Match(format, @"([^?&=]+)=\{" + index + @"\}").Groups[1].Value;

		static bool TryNumber(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

		/// <summary>Great-circle distance in km (haversine).</summary>
		static double Distance(double lat1, double lon1, double lat2, double lon2)
		{
			double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
			var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
			return 2 * EarthRadiusKm * Math.Asin(Math.Sqrt(a));
		}

		#endregion
	}
}
