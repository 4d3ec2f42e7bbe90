namespace EltaTo.Utilities
{
	/// <summary>
	/// Debug console output.
	/// </summary>
	public static class UberConsole
	{
		public static void WriteLine(string message)
		{
			System.Diagnostics.Debug.WriteLine(message);
		}
	}
}
