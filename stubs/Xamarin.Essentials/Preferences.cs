// Replacement of Xamarin.Essentials.Preferences for running EltaTo off-device: values are kept in a
// JSON file (PREFERENCES_FILE, else a file under the user's local application data), so they
// survive a restart as on a device.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
	public static class Preferences
	{
		static readonly object _lock = new object();

		static string FilePath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("PREFERENCES_FILE");
				return string.IsNullOrWhiteSpace(path)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EltaTo", "preferences.json")
					: path;
			}
		}

		static JObject Load()
		{
			var path = FilePath;
			return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
		}

		public static bool ContainsKey(string key)
		{
			lock (_lock)
				return Load().ContainsKey(key);
		}

		public static T Get<T>(string key, T defaultValue)
		{
			lock (_lock)
			{
				var token = Load()[key];
				return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
			}
		}

		public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);
		public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);
		public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);
		public static long Get(string key, long defaultValue) => Get<long>(key, defaultValue);
		public static double Get(string key, double defaultValue) => Get<double>(key, defaultValue);
		public static DateTime Get(string key, DateTime defaultValue) => Get<DateTime>(key, defaultValue);

		static void Put(string key, JToken value)
		{
			lock (_lock)
			{
				var all = Load();
				all[key] = value;
				var path = FilePath;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				File.WriteAllText(path, all.ToString(Formatting.Indented));
			}
		}

		/// <summary>
		/// A null string is kept here as a JSON null, so ContainsKey stays true afterwards, whereas
		/// Xamarin.Essentials Preferences removes the key when given a null string.
		/// </summary>
		public static void Set(string key, string value) => Put(key, value);
		public static void Set(string key, bool value) => Put(key, value);
		public static void Set(string key, int value) => Put(key, value);
		public static void Set(string key, long value) => Put(key, value);
		public static void Set(string key, double value) => Put(key, value);
		public static void Set(string key, DateTime value) => Put(key, value);

		public static void Remove(string key)
		{
			lock (_lock)
			{
				var all = Load();
				if (all.Remove(key))
					File.WriteAllText(FilePath, all.ToString(Formatting.Indented));
			}
		}
	}
}
