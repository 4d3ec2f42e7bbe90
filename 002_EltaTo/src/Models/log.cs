/*
 * Shapes log records for JSON: a generic entry, a single event, and an archive that stamps a list
 * of events with its save time. Outside the classes, only EventLog.Id and the archive's members
 * can be read. The other members are set by code and reach JSON through their attributes.
 */
using System;
using Newtonsoft.Json;

namespace EltaTo.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class GenericLog
	{
		public GenericLog() { }

		[JsonProperty("summary")]
		public string Summary { set; private get; }

		[JsonProperty("data")]
		public string Data { set; private get; }

		[JsonProperty("module")]
		public string Module { set; private get; }

		[JsonProperty("type")]
		public string Type { set; private get; }
	}
	
	[JsonObject(MemberSerialization.OptIn)]
	public class EventLog
	{
		public EventLog() { }
		
		[JsonProperty("id")]
		public string Id { set; get; }

		[JsonProperty("desc")]
		public string Description { set; private get; }

		[JsonProperty("auth")]
		public bool IsLoggedIn { set; private get; }

		[JsonProperty("err")]
		public bool IsError { set; private get; }

		[JsonProperty("date")]
		public System.DateTime DateLogged { set; private get; }
	}

	/// <summary>
	/// Root object of the event log file.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class EventLogArchive
	{
		[JsonProperty("dateSaved")]
		public System.DateTime DateSaved { set; get; }

		/// <summary>
		/// Null for a new archive until it is set, and null after reading JSON that has no
		/// eventLogs key.
		/// </summary>
		[JsonProperty("eventLogs")]
		public System.Collections.Generic.List<EventLog> EventLogs { set; get; }
	}
}
