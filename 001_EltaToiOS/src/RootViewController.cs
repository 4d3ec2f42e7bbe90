using System;
using System.Collections.Generic;
using Foundation;
using UIKit;
using CoreGraphics;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Threading;
using EltaTo.iOS.Views;
using EltaTo.iOS.Abstracts;
using EltaTo.Interfaces;
using EltaTo.iOS.Helpers;
using EltaTo.iOS.Managers;
using EltaTo.Models;
using EltaTo.Enums;
using EltaTo.iOS.Controllers;
using EltaTo.iOS.Models;
using EltaTo.iOS.Presenters;
using Xamarin.PurchaseClient;
using Xamarin.PurchaseClient.Interfaces;
using Xamarin.PurchaseClient.Enums;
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
		/// overwritten.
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

		void InitApp()
		{
		}

		public override void DidReceiveMemoryWarning()
		{
		}

        public override string ScreenName
        {
            get
            {
				return null;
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

		public override void ViewDidLoad()
		{		
		}

		void TransactionRestored(object sender, EventArgs e)
		{
		}

		void _searchOverlayButton_TouchUpInside(object sender, EventArgs e)
		{
		}

		void NoButton_TouchUpInside(object sender, EventArgs e)
		{
		}

		void YesButton_TouchUpInside(object sender, EventArgs e)
		{
		}

		public override void ViewWillAppear(bool animated)
		{
		}

		public override void ViewDidAppear(bool animated)
		{
		}

		public override void ViewWillDisappear(bool animated)
		{
		}

		public override void ViewDidDisappear(bool animated)
		{
		}

		public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

        /// <summary>
        /// Async void, so an exception thrown after an await is not returned to the caller and can
        /// end the process.
        /// </summary>
        async void SearchBar_SearchButtonClicked(object sender, EventArgs e)
		{
		}

		async void SearchBar_OnEditingStarted(object sender, EventArgs e)
		{
		}

		async void SearchBar_TextChanged(object sender, UISearchBarTextChangedEventArgs e)
		{
		}

		void ShowCallback(object sender, UIKeyboardEventArgs args)
		{
		}

		void HideCallback(object sender, UIKeyboardEventArgs args)
		{
		}

		public override void HomeButtonClicked(object sender, EventArgs args)
		{
		}

		public void CloseSearchView()
		{
		}

		void ShowNotEnjoyingDialog()
		{
		}

		void ShowEnjoyingDialog()
		{
		}

		public void LoadWebView(string url)
		{
		}

		public void SetProfessional(bool isProfessional)
		{
		}

		public void ResetTileSource()
		{
		}

        void SetOrientation(bool isLandscape)
		{
		}

        private void HandleFirstPrompt()
        {
        }

        private void HandleFirstPromptAction(UIAlertAction action)
        {
        }

        private void HandleFirstPromptAlternateAction(UIAlertAction action)
        {
        }

        private void HandleSecondPrompt()
        {
        }

        private void HandleSecondPromptAction(UIAlertAction action)
        {
        }

        private void HandleSecondPromptAlternateAction(UIAlertAction action)
        {
        }
    }
}
