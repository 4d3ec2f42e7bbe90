using EltaTo.DataAccessLayer;
using EltaTo.Interfaces;

namespace EltaTo.iOS.Managers
{
	/// <summary>
	/// The app-wide actions that the core starts.
	/// </summary>
	public class AppService : IAppService
	{
		readonly ContentManager _contentManager;

		public AppService(ContentManager contentManager)
		{
			_contentManager = contentManager;
		}

		/// <summary>
		/// Deletes the saved searches and the web content.
		/// </summary>
		public void ClearHistory()
		{
			UserSearchWordRepository.Current.DeleteAll().Wait();
			_contentManager.ClearContent();
		}
	}
}
