#region

using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using EltaTo.Models;
using Newtonsoft.Json.Linq;

#endregion

namespace EltaTo.WebApi
{
	/// <summary>
	/// Static helper for cancelling pending web requests; the token source is shared by every
	/// caller, not per instance.
	/// </summary>
	public class Web
	{
		public Web() {}
		static CancellationTokenSource _cts;
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static void Cancel()
		{
		}
	}
}
