// Plain stand-in of Apple's UIKit table and collection views for running EltaTo off-device: asks the app's sources for sections, rows and cells, renders nothing.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UITableViewStyle { Plain, Grouped, InsetGrouped }
	public enum UITableViewCellStyle { Default, Value1, Value2, Subtitle }
	public enum UITableViewCellSelectionStyle { None, Blue, Gray, Default }
	public enum UITableViewCellAccessory { None, DisclosureIndicator, DetailDisclosureButton, Checkmark, DetailButton }
	public enum UITableViewCellSeparatorStyle { None, SingleLine, SingleLineEtched }
	public enum UITableViewSeparatorInsetReference { FromCellEdges, FromAutomaticInsets }
	public enum UICollectionViewScrollDirection { Vertical, Horizontal }

	public interface IUITableViewDataSource
	{
		nint RowsInSection(UITableView tableView, nint section);
		UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath);
	}

	public interface IUITableViewDelegate { }

	public abstract class UITableViewDataSource : NSObject, IUITableViewDataSource
	{
		public virtual nint NumberOfSections(UITableView tableView) => 1;
		public abstract nint RowsInSection(UITableView tableView, nint section);
		public abstract UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath);
		public virtual string TitleForHeader(UITableView tableView, nint section) => null;
	}

	public class UITableViewDelegate : NSObject, IUITableViewDelegate
	{
		public virtual void RowSelected(UITableView tableView, NSIndexPath indexPath) { }
		public virtual nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath) => tableView.RowHeight;
	}

	public class UITableViewSource : NSObject, IUITableViewDataSource, IUITableViewDelegate
	{
		public virtual nint NumberOfSections(UITableView tableView) => 1;
		public virtual nint RowsInSection(UITableView tableview, nint section) => 0;
		public virtual UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) => null;
		public virtual string TitleForHeader(UITableView tableView, nint section) => null;
		public virtual UIView GetViewForHeader(UITableView tableView, nint section) => null;
		public virtual nfloat GetHeightForHeader(UITableView tableView, nint section) => 0;
		public virtual nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath) => tableView.RowHeight;
		public virtual void RowSelected(UITableView tableView, NSIndexPath indexPath) { }
	}

	public class UITableView : UIScrollView
	{
		readonly Dictionary<string, Type> _cellTypes = new Dictionary<string, Type>();
		readonly Dictionary<string, Type> _headerTypes = new Dictionary<string, Type>();
		NSObject _dataSource, _delegate;

		public UITableView() { }
		public UITableView(CGRect frame) : base(frame) { }
		public UITableView(CGRect frame, UITableViewStyle style) : base(frame) { Style = style; }
		public UITableView(IntPtr handle) : base(handle) { }

		public static nfloat AutomaticDimension => -1;

		public UITableViewStyle Style { get; }
		public nfloat RowHeight { get; set; } = AutomaticDimension;
		public nfloat EstimatedRowHeight { get; set; }
		public UITableViewCellSeparatorStyle SeparatorStyle { get; set; } = UITableViewCellSeparatorStyle.SingleLine;
		public UIEdgeInsets SeparatorInset { get; set; }
		public UITableViewSeparatorInsetReference SeparatorInsetReference { get; set; }
		public UIView TableFooterView { get; set; }
		public bool AllowsSelection { get; set; } = true;
		public NSIndexPath IndexPathForSelectedRow { get; private set; }

		/// <summary>Source, DataSource and WeakDataSource are one slot, as on iOS; so are Source, Delegate and WeakDelegate.</summary>
		public UITableViewSource Source { get => _dataSource as UITableViewSource; set { _dataSource = value; _delegate = value; } }
		public IUITableViewDataSource DataSource { get => _dataSource as IUITableViewDataSource; set => _dataSource = value as NSObject; }
		public NSObject WeakDataSource { get => _dataSource; set => _dataSource = value; }
		public IUITableViewDelegate Delegate { get => _delegate as IUITableViewDelegate; set => _delegate = value as NSObject; }
		public NSObject WeakDelegate { get => _delegate; set => _delegate = value; }

		public void RegisterClassForCellReuse(Type cellType, string reuseIdentifier) => _cellTypes[reuseIdentifier] = cellType;
		public void RegisterClassForCellReuse(Type cellType, NSString reuseIdentifier) => _cellTypes[reuseIdentifier] = cellType;
		public void RegisterClassForHeaderFooterViewReuse(Type viewType, string reuseIdentifier) => _headerTypes[reuseIdentifier] = viewType;
		public void RegisterClassForHeaderFooterViewReuse(Type viewType, NSString reuseIdentifier) => _headerTypes[reuseIdentifier] = viewType;

		/// <summary>There is no pool of cells: a registered class gives a new cell, else null so the caller makes one.</summary>
		public UITableViewCell DequeueReusableCell(string identifier) => _cellTypes.TryGetValue(identifier, out var t) ? (UITableViewCell)Make(t) : null;
		public UITableViewCell DequeueReusableCell(NSString identifier) => DequeueReusableCell((string)identifier);
		/// <summary>
		/// The index path is ignored here, and with no class registered for the identifier this
		/// gives null, unlike UIKit, whose index-path variant raises an exception when nothing is
		/// registered for the identifier.
		/// </summary>
		public UITableViewCell DequeueReusableCell(string identifier, NSIndexPath indexPath) => DequeueReusableCell(identifier);
		public UITableViewCell DequeueReusableCell(NSString identifier, NSIndexPath indexPath) => DequeueReusableCell((string)identifier);
		public UITableViewHeaderFooterView DequeueReusableHeaderFooterView(string identifier) => _headerTypes.TryGetValue(identifier, out var t) ? (UITableViewHeaderFooterView)Make(t) : null;
		public UITableViewHeaderFooterView DequeueReusableHeaderFooterView(NSString identifier) => DequeueReusableHeaderFooterView((string)identifier);

		internal static object Make(Type t) => t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : Activator.CreateInstance(t, IntPtr.Zero);

		public nint NumberOfSections() => _dataSource switch
		{
			UITableViewSource s => s.NumberOfSections(this),
			UITableViewDataSource d => d.NumberOfSections(this),
			IUITableViewDataSource _ => 1,
			_ => 0
		};

		public nint NumberOfRowsInSection(nint section) => (_dataSource as IUITableViewDataSource)?.RowsInSection(this, section) ?? 0;

		/// <summary>Asks the data source for the cell, as the table does when the row comes on screen.</summary>
		public UITableViewCell CellAt(NSIndexPath indexPath) => (_dataSource as IUITableViewDataSource)?.GetCell(this, indexPath);

		public string TitleForHeader(nint section) => _dataSource switch
		{
			UITableViewSource s => s.TitleForHeader(this, section),
			UITableViewDataSource d => d.TitleForHeader(this, section),
			_ => null
		};

		/// <summary>There is no layout pass: the rows are asked for when the screen is described.</summary>
		public void ReloadData() { }

		/// <summary>Selects a row as a tap does and tells the delegate.</summary>
		public void TapRow(NSIndexPath indexPath)
		{
			if (!AllowsSelection)
				return;
			IndexPathForSelectedRow = indexPath;
			switch (_delegate)
			{
				case UITableViewSource s: s.RowSelected(this, indexPath); break;
				case UITableViewDelegate d: d.RowSelected(this, indexPath); break;
			}
		}

		/// <summary>
		/// Both the index path and the animation flag are ignored, so any selected row is cleared,
		/// unlike UIKit, which deselects only the row that is passed.
		/// </summary>
		public void DeselectRow(NSIndexPath indexPath, bool animated) => IndexPathForSelectedRow = null;
	}

	public class UITableViewCell : UIView
	{
		UILabel _textLabel;

		public UITableViewCell() : this(UITableViewCellStyle.Default, (string)null) { }
		public UITableViewCell(IntPtr handle) : base(handle) { AddSubview(ContentView); }
		public UITableViewCell(UITableViewCellStyle style, string reuseIdentifier) : base(new CGRect(0, 0, UIScreen.MainScreen.Bounds.Width, 44))
		{
			Style = style;
			ReuseIdentifier = reuseIdentifier;
			AddSubview(ContentView);
		}
		public UITableViewCell(UITableViewCellStyle style, NSString reuseIdentifier) : this(style, (string)reuseIdentifier) { }

		public UITableViewCellStyle Style { get; }
		public string ReuseIdentifier { get; }
		public UIView ContentView { get; } = new UIView();
		public UITableViewCellSelectionStyle SelectionStyle { get; set; } = UITableViewCellSelectionStyle.Default;
		public UITableViewCellAccessory Accessory { get; set; }
		public UIView AccessoryView { get; set; }
		public UILabel TextLabel => _textLabel ??= AddLabel(ContentView);

		internal static UILabel AddLabel(UIView to)
		{
			var label = new UILabel();
			to.AddSubview(label);
			return label;
		}
	}

	public class UITableViewHeaderFooterView : UIView
	{
		UILabel _textLabel;

		public UITableViewHeaderFooterView() { AddSubview(ContentView); }
		public UITableViewHeaderFooterView(IntPtr handle) : base(handle) { AddSubview(ContentView); }
		public UITableViewHeaderFooterView(NSString reuseIdentifier) : this() { ReuseIdentifier = reuseIdentifier; }

		public string ReuseIdentifier { get; }
		public UIView ContentView { get; } = new UIView();
		public UILabel TextLabel => _textLabel ??= UITableViewCell.AddLabel(ContentView);
	}

	public class UICollectionViewLayout : NSObject
	{
	}

	public class UICollectionViewFlowLayout : UICollectionViewLayout
	{
		public CGSize ItemSize { get; set; } = new CGSize(50, 50);
		public nfloat MinimumInteritemSpacing { get; set; } = 10;
		public nfloat MinimumLineSpacing { get; set; } = 10;
		public UIEdgeInsets SectionInset { get; set; }
		public UICollectionViewScrollDirection ScrollDirection { get; set; }
	}

	public class UICollectionReusableView : UIView
	{
		public UICollectionReusableView() { }
		public UICollectionReusableView(IntPtr handle) : base(handle) { }
		public UICollectionReusableView(CGRect frame) : base(frame) { }
	}

	public class UICollectionViewCell : UICollectionReusableView
	{
		public UICollectionViewCell() { AddSubview(ContentView); }
		public UICollectionViewCell(IntPtr handle) : base(handle) { AddSubview(ContentView); }
		public UICollectionViewCell(CGRect frame) : base(frame) { AddSubview(ContentView); }

		public UIView ContentView { get; } = new UIView();
	}

	public class UICollectionViewSource : NSObject
	{
		public virtual nint NumberOfSections(UICollectionView collectionView) => 1;
		public virtual nint GetItemsCount(UICollectionView collectionView, nint section) => 0;
		public virtual UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath) => null;
		public virtual void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath) { }
	}

	public class UICollectionView : UIScrollView
	{
		readonly Dictionary<string, Type> _cellTypes = new Dictionary<string, Type>();

		public UICollectionView(CGRect frame, UICollectionViewLayout layout) : base(frame) { CollectionViewLayout = layout; }
		public UICollectionView(IntPtr handle) : base(handle) { }

		public UICollectionViewLayout CollectionViewLayout { get; set; }
		public UICollectionViewSource Source { get; set; }
		public bool AllowsSelection { get; set; } = true;

		public void RegisterClassForCell(Type cellType, string reuseIdentifier) => _cellTypes[reuseIdentifier] = cellType;
		public void RegisterClassForCell(Type cellType, NSString reuseIdentifier) => _cellTypes[reuseIdentifier] = cellType;

		/// <summary>There is no pool of cells: each call makes a new cell of the registered class.</summary>
		public UICollectionReusableView DequeueReusableCell(string reuseIdentifier, NSIndexPath indexPath) =>
			_cellTypes.TryGetValue(reuseIdentifier, out var t) ? (UICollectionReusableView)UITableView.Make(t) : throw new InvalidOperationException($"no cell class registered for '{reuseIdentifier}'");
		public UICollectionReusableView DequeueReusableCell(NSString reuseIdentifier, NSIndexPath indexPath) => DequeueReusableCell((string)reuseIdentifier, indexPath);

		public nint NumberOfSections() => Source?.NumberOfSections(this) ?? 0;
		public nint NumberOfItemsInSection(nint section) => Source?.GetItemsCount(this, section) ?? 0;
		public UICollectionViewCell CellForItem(NSIndexPath indexPath) => Source?.GetCell(this, indexPath);
		/// <summary>
		/// Nothing is reloaded here, unlike UIKit, which asks the source again for its sections and
		/// items; in this stub the counts and cells are read from the source only when they are
		/// asked for.
		/// </summary>
		public void ReloadData() { }

		/// <summary>Selects a tile as a tap does and tells the source.</summary>
		public void TapItem(NSIndexPath indexPath)
		{
			if (AllowsSelection)
				Source?.ItemSelected(this, indexPath);
		}
	}
}
