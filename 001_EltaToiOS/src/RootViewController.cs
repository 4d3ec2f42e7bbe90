using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using UIKit;
using CoreGraphics;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Threading;
using EltaTo.iOS.Views;
using EltaTo.Interfaces;
using EltaTo.Analytics;
using EltaTo.DataAccessLayer;
using EltaTo.Managers;
using EltaTo.iOS.Helpers;
using EltaTo.iOS.Managers;
using EltaTo.Models;
using EltaTo.Enums;
using EltaTo.iOS.Models;
using EltaTo.iOS.WebControllers;

namespace EltaTo.iOS
{
	/// <summary>
	/// Registers the class under this Objective-C name so storyboards and the native runtime can
	/// find it; renaming the string breaks that lookup.
	/// </summary>
	[Register("RootViewController")]
	public class RootViewController : GalmerexViewController
	{
		UICollectionViewFlowLayout _flowLayout;
		UICollectionView _tileView;
		UITableView _searchResultView;

		NSLayoutConstraint _tileBottomLayoutConstraint;

		FeatureView _professionalFeatureView;
		public UISearchBar SearchBar;
		NSLayoutConstraint[] _professionalFeatureViewConstraints;
		UIActivityIndicatorView _spinner;

		UIButton _searchOverlayButton;

		NSObject _shownotification;
		NSObject _hidenotification;

		private GalmerexWebViewController _webViewController;

		/// <summary>
		/// Static, so one token source is shared by every RootViewController instance; cancelling
		/// it affects all of them.
		/// </summary>
		private static CancellationTokenSource _cts;

		private List<UserSearchWord> _savedSearchWords;

		/// <summary>
		/// These sizes have write-only setters and are stored separately for each orientation, so
		/// each must be set before it is used.
		/// </summary>
		private nfloat _landscapeWidth;
		private nfloat _landscapeHeight;
		private nfloat _portraitWidth;
		private nfloat _portraitHeight;

		/// <summary>
		/// Static, so a URL set through NavigationUrl persists across instances until it is
		/// opened or overwritten.
		/// </summary>
		private static string _navigationUrl;
		/// <summary>
		/// Static, so the review check flag is shared by all instances for the life of the process.
		/// </summary>
		private static bool _hasCheckedForReview;

		/// <summary>
		/// The runtime calls this constructor when it wraps an existing native object, for example
		/// one loaded from a storyboard.
		/// </summary>
		public RootViewController(IntPtr handle) : base(handle)
		{
		}

		public RootViewController()
		{
		}

		/// <summary>
		/// Counts this launch towards the review prompt and sizes the tiles: three to a row
		/// upright, four on their side.
		/// </summary>
		void InitApp()
		{
			Settings.Current.AppOpenedCountForReview++;

			var bounds = UIScreen.MainScreen.Bounds;
			_portraitWidth = _portraitHeight = ((nfloat)Math.Min(bounds.Width, bounds.Height) - 40) / 3;
			_landscapeWidth = _landscapeHeight = ((nfloat)Math.Max(bounds.Width, bounds.Height) - 50) / 4;
		}

		public override void DidReceiveMemoryWarning()
		{
			base.DidReceiveMemoryWarning();
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Warning_Memory, ScreenName));
		}

        public override string ScreenName
        {
            get
            {
				return AnalyticPage.Home;
            }
        }

		/// <summary>
		/// Write-only setters; the stored values can only be read inside this class.
		/// </summary>
		public nfloat LandscapeWidth { set => _landscapeWidth = value; }
		public nfloat LandscapeHeight { set => _landscapeHeight = value; }
		public nfloat PortraitWidth { set => _portraitWidth = value; }
		public nfloat PortraitHeight { set => _portraitHeight = value; }

		/// <summary>
		/// Static setter, so it can be set before any RootViewController exists.
		/// </summary>
		public static string NavigationUrl { set => _navigationUrl = value; }
		public GalmerexWebViewController CurrentWebViewController { set => _webViewController = value; }

		/// <summary>
		/// Stores the list reference it is given; a null value is stored as is.
		/// </summary>
		public List<UserSearchWord> SavedSearchWords { set => _savedSearchWords = value; }

		/// <summary>
		/// Static setter, so the flag can be set before a controller is created and applies to all
		/// instances.
		/// </summary>
		public static bool HasCheckedForReview { set => _hasCheckedForReview = value; }

		/// <summary>
		/// The search bar on top; below it the tiles, the overlay that ends a search and the
		/// result list; at the bottom the professional question until it is answered.
		/// </summary>
		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			Title = ScreenName;
			InitApp();

			SearchBar = new UISearchBar { Placeholder = "Search drugs", TranslatesAutoresizingMaskIntoConstraints = false };
			SearchBar.TextChanged += SearchBar_TextChanged;
			SearchBar.SearchButtonClicked += SearchBar_SearchButtonClicked;
			SearchBar.OnEditingStarted += SearchBar_OnEditingStarted;
			ContainerView.AddSubview(SearchBar);
			NSLayoutConstraint.ActivateConstraints(new[] { SearchBar.TopAnchor.ConstraintEqualTo(ContainerView.SafeAreaLayoutGuide.TopAnchor), SearchBar.LeadingAnchor.ConstraintEqualTo(ContainerView.LeadingAnchor), SearchBar.TrailingAnchor.ConstraintEqualTo(ContainerView.TrailingAnchor) });

			_flowLayout = new UICollectionViewFlowLayout { SectionInset = new UIEdgeInsets(10, 10, 10, 10) };
			_tileView = new UICollectionView(View.Bounds, _flowLayout) { BackgroundColor = UIColor.FromRGB(240, 241, 243) };
			_tileView.RegisterClassForCell(typeof(TileCell), TileCell.CellId);
			_tileBottomLayoutConstraint = PinBelowSearchBar(_tileView);
			ResetTileSource();

			_searchOverlayButton = new UIButton(View.Bounds) { Hidden = true, AccessibilityLabel = "Close search", BackgroundColor = UIColor.FromRGBA(0, 0, 0, 0.3f) };
			_searchOverlayButton.TouchUpInside += _searchOverlayButton_TouchUpInside;
			PinBelowSearchBar(_searchOverlayButton);

			_searchResultView = new UITableView(View.Bounds) { Hidden = true, Source = new SearchSource(this) };
			_searchResultView.RegisterClassForCellReuse(typeof(SearchCell), SearchCell.CellId);
			TableViewHelper.SetupTableView(_searchResultView);
			PinBelowSearchBar(_searchResultView);

			_spinner = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.Gray) { HidesWhenStopped = true, Center = View.Center };
			ContainerView.AddSubview(_spinner);

			if (!Settings.Current.IsProfessionalSet)
			{
				_professionalFeatureView = new FeatureView("Are you a healthcare professional?") { TranslatesAutoresizingMaskIntoConstraints = false };
				_professionalFeatureView.YesButton.TouchUpInside += YesButton_TouchUpInside;
				_professionalFeatureView.NoButton.TouchUpInside += NoButton_TouchUpInside;
				ContainerView.AddSubview(_professionalFeatureView);
				_professionalFeatureViewConstraints = new[] { _professionalFeatureView.LeadingAnchor.ConstraintEqualTo(ContainerView.LeadingAnchor), _professionalFeatureView.TrailingAnchor.ConstraintEqualTo(ContainerView.TrailingAnchor), _professionalFeatureView.BottomAnchor.ConstraintEqualTo(ContainerView.BottomAnchor), _professionalFeatureView.HeightAnchor.ConstraintEqualTo(50) };
				NSLayoutConstraint.ActivateConstraints(_professionalFeatureViewConstraints);
			}

			_shownotification = UIKeyboard.Notifications.ObserveWillShow(ShowCallback);
			_hidenotification = UIKeyboard.Notifications.ObserveWillHide(HideCallback);
			TransactionManager.Current.Restored += TransactionRestored;
		}

		/// <summary>
		/// Fills the container below the search bar; gives back the bottom constraint.
		/// </summary>
		NSLayoutConstraint PinBelowSearchBar(UIView view)
		{
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			ContainerView.AddSubview(view);
			var bottom = view.BottomAnchor.ConstraintEqualTo(ContainerView.BottomAnchor);
			NSLayoutConstraint.ActivateConstraints(new[] { view.TopAnchor.ConstraintEqualTo(SearchBar.BottomAnchor), view.LeadingAnchor.ConstraintEqualTo(ContainerView.LeadingAnchor), view.TrailingAnchor.ConstraintEqualTo(ContainerView.TrailingAnchor), bottom });
			return bottom;
		}

		/// <summary>
		/// Restored purchases may change the ad-free state, which the tiles follow.
		/// </summary>
		void TransactionRestored(object sender, EventArgs e)
		{
			Settings.Current.CheckAdFree();
			InvokeOnMainThread(ResetTileSource);
		}

		void _searchOverlayButton_TouchUpInside(object sender, EventArgs e)
		{
			CloseSearchView();
		}

		void NoButton_TouchUpInside(object sender, EventArgs e)
		{
			SetProfessional(false);
		}

		void YesButton_TouchUpInside(object sender, EventArgs e)
		{
			SetProfessional(true);
		}

		/// <summary>
		/// Sizes the tiles for the orientation and opens a page that was asked for before the
		/// screen showed.
		/// </summary>
		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);
			SetOrientation(View.Bounds.Width > View.Bounds.Height);

			if (!string.IsNullOrEmpty(_navigationUrl))
			{
				var url = _navigationUrl;
				_navigationUrl = null;
				LoadWebView(url);
			}
		}

		/// <summary>
		/// Once per launch, asks for a review on the launch that the review count picks.
		/// </summary>
		public override void ViewDidAppear(bool animated)
		{
			base.ViewDidAppear(animated);

			if (!_hasCheckedForReview)
			{
				_hasCheckedForReview = true;
				if (Settings.Current.ShouldShowReviewDialog && !Settings.Current.HasReviewed)
				{
					HandleFirstPrompt();
				}
			}
		}

		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);
			View.EndEditing(true);
		}

		/// <summary>
		/// A search still on its way is dropped; its results would come to a hidden screen.
		/// </summary>
		public override void ViewDidDisappear(bool animated)
		{
			base.ViewDidDisappear(animated);
			_cts?.Cancel();
			_spinner.StopAnimating();
		}

		public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
		{
			base.WillRotate(toInterfaceOrientation, duration);
			SetOrientation(toInterfaceOrientation == UIInterfaceOrientation.LandscapeLeft || toInterfaceOrientation == UIInterfaceOrientation.LandscapeRight);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_shownotification?.Dispose();
				_hidenotification?.Dispose();
				TransactionManager.Current.Restored -= TransactionRestored;
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Async void, so an exception thrown after an await is not returned to the caller and can
        /// end the process.
        /// </summary>
        async void SearchBar_SearchButtonClicked(object sender, EventArgs e)
		{
			var term = SearchBar.Text?.Trim();
			if (string.IsNullOrEmpty(term))
			{
				return;
			}

			SearchBar.ResignFirstResponder();
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Search_Entered, term));
			await WebSearch(term);
		}

		/// <summary>
		/// Covers the tiles and, with saving searches on, lists the saved words.
		/// </summary>
		async void SearchBar_OnEditingStarted(object sender, EventArgs e)
		{
			_searchOverlayButton.Hidden = false;
			var words = Settings.Current.IsSavingSearch ? await UserSearchWordRepository.Current.GetByUser(UserKey) : new List<UserSearchWord>();
			_savedSearchWords = words.OrderByDescending(word => word.DateModified).ToList();
			InvokeOnMainThread(() => ShowResults(SearchBar.Text));
		}

		/// <summary>
		/// Searches once the typing has paused for the autocomplete delay; every keystroke drops
		/// the search that is still waiting. An empty term clears the results.
		/// </summary>
		async void SearchBar_TextChanged(object sender, UISearchBarTextChangedEventArgs e)
		{
			_cts?.Cancel();
			var term = e.SearchText?.Trim();
			if (string.IsNullOrEmpty(term))
			{
				_spinner.StopAnimating();
				((SearchSource)_searchResultView.Source).SearchResults = null;
				ShowResults(term);
				return;
			}

			var cts = _cts = new CancellationTokenSource();
			try
			{
				await Task.Delay(Constants.DEFAULT_AUTOCOMPLETE_DELAY, cts.Token);
			}
			catch (TaskCanceledException)
			{
				return;
			}
			await WebSearch(term);
		}

		/// <summary>
		/// Runs the web search and lists its results; a later search or the end of the search
		/// drops these results.
		/// </summary>
		public async Task WebSearch(string query)
		{
			_cts?.Cancel();
			var cts = _cts = new CancellationTokenSource();
			_spinner.StartAnimating();

			var result = await WebApi.Web.Search(query);

			InvokeOnMainThread(() =>
			{
				if (cts.IsCancellationRequested)
				{
					return;
				}
				_spinner.StopAnimating();
				((SearchSource)_searchResultView.Source).SearchResults = result;
				ShowResults(query);
			});
		}

		/// <summary>
		/// Lists the results with the saved words that hold the term above them; the list
		/// replaces the tiles while it has rows.
		/// </summary>
		void ShowResults(string term)
		{
			var source = (SearchSource)_searchResultView.Source;
			source.SavedSearchWords = (_savedSearchWords ?? new List<UserSearchWord>()).FindAll(word => string.IsNullOrEmpty(term) || word.Word.IndexOf(term.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
			_searchResultView.ReloadData();
			_searchResultView.Hidden = source.RowsInSection(_searchResultView, 0) == 0;
			_tileView.Hidden = !_searchResultView.Hidden;
		}

		/// <summary>
		/// The user that the saved words belong to.
		/// </summary>
		static string UserKey => Settings.Current.UserGuid ?? string.Empty;

		/// <summary>
		/// Opens the chosen result and, with saving searches on, keeps its title and page as a
		/// saved word.
		/// </summary>
		public async void LoadPage(string title, string url)
		{
			SearchBar.ResignFirstResponder();
			LoadWebView(url);
			_webViewController.Title = title;

			if (Settings.Current.IsSavingSearch)
			{
				_savedSearchWords = _savedSearchWords ?? new List<UserSearchWord>();
				var word = _savedSearchWords.Find(saved => string.Equals(saved.Word, title, StringComparison.OrdinalIgnoreCase));
				if (word == null)
				{
					_savedSearchWords.Add(word = new UserSearchWord { UserId = UserKey, Word = title, DateCreated = DateTime.Now });
				}
				word.Url = url;
				word.Count++;
				word.DateModified = DateTime.Now;
				await UserSearchWordRepository.Current.Save(word);
			}
		}

		void ShowCallback(object sender, UIKeyboardEventArgs args)
		{
			_tileBottomLayoutConstraint.Constant = -args.FrameEnd.Height;
		}

		void HideCallback(object sender, UIKeyboardEventArgs args)
		{
			_tileBottomLayoutConstraint.Constant = 0;
		}

		public override void HomeButtonClicked(object sender, EventArgs args)
		{
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.TopBar_Home));
			base.HomeButtonClicked(sender, args);
			CloseSearchView();
		}

		/// <summary>
		/// Ends the search: drops a search on its way, empties the bar and the list, and shows
		/// the tiles again.
		/// </summary>
		public void CloseSearchView()
		{
			_cts?.Cancel();
			_spinner.StopAnimating();
			SearchBar.Text = string.Empty;
			SearchBar.ResignFirstResponder();

			var source = (SearchSource)_searchResultView.Source;
			source.SearchResults = null;
			source.SavedSearchWords = null;
			_searchResultView.Hidden = true;
			_searchOverlayButton.Hidden = true;
			_tileView.Hidden = false;
		}

		/// <summary>
		/// Shows the spinner, which stops by itself after the seconds; the caller goes on at once.
		/// </summary>
		public Task ShowSpinner(string message, int seconds)
		{
			_spinner.AccessibilityLabel = message;
			_spinner.StartAnimating();
			Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(delay => InvokeOnMainThread(_spinner.StopAnimating));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Shows an alert with one button; <paramref name="onClosed"/> runs once it is closed.
		/// </summary>
		public void Alert(string title, string message, Action onClosed)
		{
			var alert = UIAlertController.Create(title, message, UIAlertControllerStyle.Alert);
			alert.AddAction(UIAlertAction.Create("OK", UIAlertActionStyle.Default, action => onClosed?.Invoke()));
			PresentViewController(alert, true, null);
		}

		/// <summary>
		/// The tiles whose flow the home screen owns: the discount card tab, or the upgrade
		/// screen that removes the ads.
		/// </summary>
		internal void _orderClicked(UICollectionView collectionView, NSIndexPath indexPath)
		{
			var webApplication = ((TilesSource)collectionView.Source).WebApplications.ElementAt(indexPath.Row);
			if (webApplication.Id == (int)Constants.TYPE_OF_WEBAPP.DiscountCard)
			{
				TabBarController.SelectedIndex = 1;
			}
			else
			{
				NavigationController.PushViewController(new UpgradeViewController(), true);
			}
		}

		/// <summary>
		/// Not enjoying: offers to tell us why, and asks no more.
		/// </summary>
		void ShowNotEnjoyingDialog()
		{
			Settings.Current.IgnoreAppReview = true;
			var alert = UIAlertController.Create("Would you tell us how we can do better?", null, UIAlertControllerStyle.Alert);
			alert.AddAction(UIAlertAction.Create("Report a problem", UIAlertActionStyle.Default, action => SendFeedback(FeedbackManager.ReportProblem)));
			alert.AddAction(UIAlertAction.Create("Make a suggestion", UIAlertActionStyle.Default, action => SendFeedback(FeedbackManager.MakeSuggestion)));
			alert.AddAction(UIAlertAction.Create("No, thanks", UIAlertActionStyle.Cancel, null));
			PresentViewController(alert, true, null);
		}

		void SendFeedback(Action feedback)
		{
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Rate_App_Feedback));
			feedback();
		}

		void ShowEnjoyingDialog()
		{
			HandleSecondPrompt();
		}

		/// <summary>
		/// Opens the url in the web screen on top of the tiles.
		/// </summary>
		public void LoadWebView(string url)
		{
			_webViewController = new GalmerexWebViewController();
			_webViewController.Url = url;
			NavigationController.PushViewController(_webViewController, true);
		}

		/// <summary>
		/// The answer to the professional question: kept, the question goes away and the tiles
		/// take the order for that answer.
		/// </summary>
		public void SetProfessional(bool isProfessional)
		{
			Settings.Current.IsProfessional = isProfessional;
			Settings.Current.IsProfessionalSet = true;
			AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Profile_PreferPro, isProfessional.ToString()));

			_professionalFeatureView?.RemoveFromSuperview();
			ResetTileSource();
		}

		/// <summary>
		/// Rebuilds the tiles from the settings' web applications.
		/// </summary>
		public void ResetTileSource()
		{
			Settings.Current.ResetWebApplications();
			_tileView.Source = new TilesSource(this) { WebApplications = Settings.Current.WebApplications };
			_tileView.ReloadData();
		}

        void SetOrientation(bool isLandscape)
		{
			_flowLayout.ItemSize = isLandscape ? new CGSize(_landscapeWidth, _landscapeHeight) : new CGSize(_portraitWidth, _portraitHeight);
		}

        private void HandleFirstPrompt()
        {
            var alert = UIAlertController.Create("Enjoying the app?", null, UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("Yes", UIAlertActionStyle.Default, HandleFirstPromptAction));
            alert.AddAction(UIAlertAction.Create("Not really", UIAlertActionStyle.Cancel, HandleFirstPromptAlternateAction));
            PresentViewController(alert, true, null);
        }

        private void HandleFirstPromptAction(UIAlertAction action)
        {
            AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Rate_App_Enjoy, "Yes"));
            ShowEnjoyingDialog();
        }

        private void HandleFirstPromptAlternateAction(UIAlertAction action)
        {
            AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Rate_App_Enjoy, "No"));
            ShowNotEnjoyingDialog();
        }

        private void HandleSecondPrompt()
        {
            var alert = UIAlertController.Create("Would you rate us in the App Store?", null, UIAlertControllerStyle.Alert);
            alert.AddAction(UIAlertAction.Create("Rate", UIAlertActionStyle.Default, HandleSecondPromptAction));
            alert.AddAction(UIAlertAction.Create("No, thanks", UIAlertActionStyle.Cancel, HandleSecondPromptAlternateAction));
            PresentViewController(alert, true, null);
        }

        private void HandleSecondPromptAction(UIAlertAction action)
        {
            AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Rate_App_Review, "Yes"));
            FeedbackManager.RateReview();
        }

        private void HandleSecondPromptAlternateAction(UIAlertAction action)
        {
            AnalyticsManager.TrackAppEvent(new AnalyticEvent(AnalyticEvent.Category.Rate_App_Review, "No"));
            Settings.Current.IgnoreAppReview = true;
        }
    }
}
