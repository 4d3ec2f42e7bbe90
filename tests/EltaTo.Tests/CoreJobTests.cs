/*
 * Exercises the core jobs against the local server exposed by the inherited TestEnvironment:
 * database setup, preferences, configuration, user details, pharmacy and web search, receipts, the
 * event log and repositories. Most async tests first await WebApi.Configuration.Current(). The
 * later calls are checked against Server.BaseUrl and the values this fetch hands to
 * Api.Configuration and ConfigurationManager. Assertions read both the in-memory singletons and
 * the files they write under DataFolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EltaTo.DataAccessLayer;
using EltaTo.DataLayer;
using EltaTo.Managers;
using EltaTo.Models;
using EltaTo.Server;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

namespace EltaTo.Tests
{
	/// <summary>
	/// One test for each job that the core offers, against the server replacement.
	/// </summary>
	public class CoreJobTests : TestEnvironment
	{
		/// <summary>
		/// No setup call comes before the checks, so the database file, its Initialized flag and
		/// both tables must already exist when the test starts. Setting PinValue must reach
		/// preferences.json on disk at once, under the lowercase key "pinvalue".
		/// </summary>
		[Fact]
		public void DatabaseTablesAndPinArePersisted()
		{
			Assert.True(File.Exists(Path.Combine(DataFolder, Constants.APP_DATABASE_NAME)));
			Assert.True(UberDatabase.Initialized);
			Assert.NotNull(UberDatabase.Instance.GetTableInfo("UserSearchWord").FirstOrDefault());
			Assert.NotNull(UberDatabase.Instance.GetTableInfo("Truck").FirstOrDefault());

			Settings.Current.PinValue = "1234";
			Assert.Equal("1234", JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "preferences.json")))["pinvalue"]);
		}

		/// <summary>
		/// The object returned by the fetch must be the same instance that ConfigurationManager
		/// holds. The log URL is the server base plus "/api/log". At least one configuration must
		/// be archived afterwards.
		/// </summary>
		[Fact]
		public async Task ConfigurationIsFetchedAndHandedOn()
		{
			var config = await WebApi.Configuration.Current();

			Assert.Equal(Server.BaseUrl, Api.Configuration.Current[Key.BaseUrl]);
			Assert.Equal("3", Api.Configuration.Current[Key.AppVersion]);
			Assert.Same(config, ConfigurationManager.Current.Config);
			Assert.Equal(1, ConfigurationManager.Current.ConfigMode);
			Assert.Equal(Server.BaseUrl + "/api/log", ConfigurationManager.LogUrl);
			Assert.Equal("retail", WebApi.Pharmacy2.Type);
			Assert.True(await ConfigurationArchiveRepository.Current.LastId() > 0);
		}

		/// <summary>
		/// The payload's DCUSERGUID matches the UserGuid set just before. Current must then read
		/// back the DCUSERID_OUT value 42 that Update sent.
		/// </summary>
		[Fact]
		public async Task UserDetailsAreUpdatedAndRead()
		{
			await WebApi.Configuration.Current();
			Settings.Current.UserGuid = "guid-1";

			await WebApi.UserDetails.Update(new JObject { ["DCUSERGUID"] = "guid-1", ["DCUSERID_OUT"] = 42 }.ToString());
			var user = await WebApi.UserDetails.Current();

			Assert.Equal(42, (int)user["DCUSERID_OUT"]);
		}

		/// <summary>
		/// Location results must come ordered by ascending Distance. The test checks this by
		/// comparing the names in sorted order with the names in returned order. The response also
		/// echoes the searched latitude.
		/// </summary>
		[Fact]
		public async Task PharmaciesAreFoundByLocationAndZip()
		{
			await WebApi.Configuration.Current();

			var near = new PharmacySearchResponse(await WebApi.Pharmacy.Search(41.8781, -87.6298));
			Assert.True(near.IsValid);
			Assert.NotEmpty(near.Results);
			Assert.Equal(near.Results.OrderBy(r => r.Distance).Select(r => r.Name), near.Results.Select(r => r.Name));
			Assert.Equal("IL", near.Results[0].State);
			Assert.Equal(41.8781, near.Location.Latitude);

			var zip = new PharmacySearchResponse(await WebApi.Pharmacy.Zip(78701));
			Assert.All(zip.Results, r => Assert.Equal("TX", r.State));
		}

		/// <summary>
		/// After the configuration is fetched, the server is replaced by a new one over a different
		/// folder. Each of the four calls must then return null instead of throwing.
		/// </summary>
		[Fact]
		public async Task RequestsWithoutTheServerGiveNoAnswer()
		{
			await WebApi.Configuration.Current();
			await Server.DisposeAsync();
			Server = await ServerHost.StartAsync(Path.Combine(DataFolder, "other"));

			Assert.Null(await WebApi.UserDetails.Current());
			Assert.Null(await WebApi.UserDetails.Update("{}"));
			Assert.Null(await WebApi.Transaction.Current("{}"));
			Assert.Null(await WebApi.Log.Current("{}", "ref"));
		}

		/// <summary>
		/// Items from every section are flattened. The mapping must place result URLs under the
		/// server base, leave out "Rofecoxib" and mark exactly one item as auxiliary.
		/// </summary>
		[Fact]
		public async Task WebSearchGivesSectionsThroughTheMapping()
		{
			await WebApi.Configuration.Current();

			var result = await WebApi.Web.Search("pain");

			Assert.Equal("pain", result.Query);
			var items = result.Results.SelectMany(s => s.Items).ToList();
			Assert.Contains(items, i => i.Title == "Ibuprofen" && i.Url.StartsWith(Server.BaseUrl));
			Assert.DoesNotContain(items, i => i.Title == "Rofecoxib");
			Assert.Single(items, i => i.IsAuxiliary);
			Assert.Equal("Related", result.Results[0].Heading);
		}

		/// <summary>
		/// Receipt t1 has a known product id and t2 has "unknown". SendTransactions must count only
		/// one receipt. t2 stays unsaved but validated, with IsValid false.
		/// </summary>
		[Fact]
		public async Task ReceiptsAreRestoredAndSent()
		{
			await WebApi.Configuration.Current();
			var repository = TransactionReceiptRepository.Current;
			await repository.Save(new TransactionReceipt { UserGuid = "u", TransactionId = "t1", ProductId = Constants.PRODUCT_ID_IOS_AD_FREE_1YEAR });
			await repository.Save(new TransactionReceipt { UserGuid = "u", TransactionId = "t2", ProductId = "unknown" });

			await TransactionManager.Current.Restore("u");
			TransactionManager.Current.OperatingSystem = TransactionReceipt.OSType.iOS;
			Assert.Equal(1, await TransactionManager.Current.SendTransactions());

			var stored = (await repository.GetByUser("u")).OrderBy(r => r.TransactionId).ToList();
			Assert.True(stored[0].IsSaved && stored[0].IsValid == true);
			Assert.True(!stored[1].IsSaved && stored[1].IsValidated && stored[1].IsValid == false);
		}

		/// <summary>
		/// After Save and Clear, RestoreLog must bring back exactly the one event. Upload answers
		/// status "ok", and the server writes the event name into server/log.txt.
		/// </summary>
		[Fact]
		public async Task EventLogIsSavedRestoredAndUploaded()
		{
			await WebApi.Configuration.Current();
			LogManager.Current.Log("opened", false);
			LogManager.Current.Save();
			LogManager.Current.Clear();

			LogManager.Current.RestoreLog();
			Assert.Single(LogManager.Current.EventLogs);

			var answer = await LogManager.Current.Upload("ref");
			Assert.Equal("ok", (string)answer["status"]);
			Assert.Contains("opened", File.ReadAllText(Path.Combine(DataFolder, "server", "log.txt")));
		}

		/// <summary>
		/// Counts and lookups are filtered by UserId, so "a" has two words and "b" has only "zinc".
		/// LastIdByUser expects the second save for "a" to get first.Id + 1.
		/// </summary>
		[Fact]
		public async Task RepositoriesQueryByUser()
		{
			var repository = UserSearchWordRepository.Current;
			var first = await repository.Save(new UserSearchWord { UserId = "a", Word = "aspirin" });
			await repository.Save(new UserSearchWord { UserId = "a", Word = "ibuprofen" });
			await repository.Save(new UserSearchWord { UserId = "b", Word = "zinc" });

			Assert.Equal(2, await repository.CountByUser("a"));
			Assert.Equal(first.Id + 1, await repository.LastIdByUser("a"));
			Assert.Equal("aspirin", (await repository.GetById(first.Id)).Word);
			Assert.Equal(new[] { "zinc" }, (await repository.GetByUser("b")).Select(w => w.Word));
		}
	}
}
