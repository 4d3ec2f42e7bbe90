using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EltaTo.DataAccessLayer;
using EltaTo.DataLayer;
using EltaTo.Managers;
using EltaTo.Models;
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
	}
}
