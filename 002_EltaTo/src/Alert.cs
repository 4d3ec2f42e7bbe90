using EltaTo.Managers;

namespace EltaTo
{
	/// <summary>
	/// Short notices such as "Connection Error"; a platform with a toast may replace Current, and
	/// otherwise the notice goes to the event log.
	/// </summary>
	public class Alert
	{
		public static Alert Current { get; set; } = new Alert();

		public virtual void ToastLong(string message)
		{
			LogManager.Current.Log(message, true);
		}
	}
}
