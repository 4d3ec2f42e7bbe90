/*
 * Passes a resolved access URL to the handlers of an event.
 */
using System;

namespace EltaTo.Managers
{
	public class AccessResolvedEventArgs : EventArgs
	{
		public string AccessUrl { get; set; }
	}
}
