/*
 * Provides the main window of a WPF program that looks up address records by area, city and town
 * and shows their latitude and longitude. On load it awaits App.geoData.GetIndexList, then
 * restores the search boxes, the town history and the column order, widths and sort from
 * Properties.Settings. A search tries App.geoData's online lookup when both area and city are
 * given and falls back to filtering App.geoData.vList in memory. Results go into DataList, and the
 * selection drives the coordinate boxes, clipboard copy and map opening. On close the position,
 * boxes, history and columns are written back to the settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;
using System.Threading.Tasks;

using Microsoft.Win32;
using ControlLibrary;

namespace GeoSearch
{
	/// <summary>
	/// Passes a string through unchanged for a one-way binding. A null value also throws, because
	/// `is string` is false for null. ConvertBack always throws, so it cannot be used two-way.
	/// </summary>
	public class LocalConverter : IValueConverter
	{
		public object Convert
			(object value,	Type targetType, object parameter, CultureInfo culture)
		{
			if(targetType != typeof(string) || !(value is string) || null == value)
				throw new InvalidOperationException("Only supports converting between strings.");
			return value;
		}
		public object ConvertBack
			(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Formats a boxed double with six decimals in the current culture, e.g. 35.6812 becomes
	/// "35.681200". Any non-double value or non-string target throws.
	/// </summary>
	public class LatiConverter : IValueConverter
	{
		public object Convert
			(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(string) || !(value is double) || null == value)
				throw new InvalidOperationException("Only supports converting between strings.");
			return $"{value:f6}";
		}
		public object ConvertBack
			(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Same as LatiConverter: a double becomes a six-decimal string in the current culture, and
	/// ConvertBack is unsupported.
	/// </summary>
	public class LongConverter : IValueConverter
	{
		public object Convert
			(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(string) || !(value is double) || null == value)
				throw new InvalidOperationException("Only supports converting between strings.");
			return $"{value:f6}";
		}
		public object ConvertBack
			(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public partial class MainWindow : Window
    {
		/// <summary>
		/// Rebuilt on every access; it is zero until SourceInitialized has created the native
		/// window.
		/// </summary>
		private IntPtr Handle => new System.Windows.Interop.WindowInteropHelper(this).Handle;
		/// <summary>
		/// Null when the resource is missing or is not a ContextMenu; ShowContextMenu checks for
		/// that.
		/// </summary>
		private ContextMenu SystemMenu => Resources["systemMenu"] as ContextMenu;

		/// <summary>
		/// The header of the sorted column, paired with _CurAdorner (its arrow). LoadColumn and
		/// SortClick set both together, and null means the list is unsorted.
		/// </summary>
		private GridViewColumnHeader _CurSortCol = null;
		private ControlLibrary.SortAdorner _CurAdorner = null;

		/// <summary>
		/// Snapshot of the columns in their XAML order, taken in LoadColumn. The indexes saved in
		/// ColumInfo refer to this order, and null tells Closing that loading has not finished.
		/// </summary>
		private GridViewColumn[] _vColmn;

		private ColorTheme _Theme = new ColorTheme();

		/// <summary>
		/// Search results. Each search clears it and then refills it.
		/// </summary>
		public ObservableCollection<Geolonia.Data> DataList { get; private set; }
			= new ObservableCollection<Geolonia.Data> { };

		public MainWindow()
        {
            InitializeComponent();
			Loaded += MainWindow_Loaded;

			KeyDown += MainWindow_KeyDown;

			Title = Properties.Resources.T_APPNAME;
			Icon = new System.Windows.Media.Imaging.BitmapImage(
					new Uri("pack://application:,,,/Resources/GeoSearch.ico"));

			// The native handle exists from this point. The maximize box is removed from the
			// window style, then the saved position is restored. If that fails the window is
			// centred on the primary screen, with its DIP size scaled to pixels: an 800-wide
			// window at scale 1.5 is 1200 px, so on a 1920 px screen left is (1920-1200)/2 = 360.
			SourceInitialized += (s, e) =>
			{
				uint style = (uint)Win32API.GetWindowLongPtr(Handle, Win32API.GWL_STYLE);
				style = style & (uint)~Win32API.WindowStyle.WS_MAXIMIZEBOX;
				Win32API.SetWindowLongPtr(Handle, Win32API.GWL_STYLE, style);

				var scale = DpiHelper.GetDisplayScaleFactor(Handle);
				if (!Win32API.SetWindowPosition(Properties.Settings.Default.MainWindow, this, true, false))
				{
					var screen = Win32API.GetPrimaryScreen();
					int left = (int)(screen.Left + (screen.Width - this.ActualWidth * scale) / 2);
					int top = (int)(screen.Top + (screen.Height - this.ActualHeight * scale) / 2);
					Win32API.SetWindowPos(Handle, 0, left, top, 0, 0,
						Win32API.SWP_NOSIZE | Win32API.SWP_NOZORDER | Win32API.SWP_NOACTIVATE);
				}
			};

			Closing += (s, e) =>
			{
				Properties.Settings.Default.MainWindow = Win32API.GetWindowPosition(this, "");
				// Until the index has loaded, the boxes and columns are not filled yet, so only the
				// window position is saved and the rest keeps its saved values.
				if (null == _vColmn)
				{
					Properties.Settings.Default.SaveSetting();
					return;
				}

				Properties.Settings.Default.Area = textArea.Text;
				Properties.Settings.Default.City = textCity.Text;
				Properties.Settings.Default.Town = textTown.Text;

				// The history is joined with a trailing comma, e.g. "A,B,". MainWindow_Loaded
				// skips the empty piece this leaves after splitting.
				string towns = string.Empty;
				foreach(object item in textTown.Items)
				{
					towns += item + ",";
				}
				Properties.Settings.Default.Towns = towns;
				SaveColumn();

				Properties.Settings.Default.SaveSetting();
			};

			// When Lang.isJapan is false, the three labels get a fixed width of 40 and each box
			// starts 4 units to the right of its label.
			if(!Lang.isJapan)
			{
				int w = 40;
				lblArea.Width = w; textArea.Margin = new Thickness(w + 4, 0, 100, 0);
				lblCity.Width = w; textCity.Margin = new Thickness(w + 4, 0, 100, 0);
				lblTown.Width = w; textTown.Margin = new Thickness(w + 4, 0, 100, 0);
				lblLat.Width = 64;
				lblLon.Width = 64;
			}
		}
		#region ShowContextMenu / WindowProcedure  Process
		/// <summary>
		/// The system-menu handlers send WM_SYSCOMMAND to this window, so each acts as the matching
		/// native system-menu command.
		/// </summary>
		private void Restores_Click(object sender, RoutedEventArgs e)
		{
			Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_RESTORE, IntPtr.Zero);
		}
		private void Move_Click(object sender, RoutedEventArgs e)
		{
			Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_MOVE, IntPtr.Zero);
		}
		private void Size_Click(object sender, RoutedEventArgs e)
		{
			Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_SIZE, IntPtr.Zero);
		}
		private void Minimum_Click(object sender, RoutedEventArgs e)
		{
			Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_MINIMIZE, IntPtr.Zero);
		}
		private void Maximum_Click(object sender, RoutedEventArgs e)
		{
			Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, Win32API.SC_MAXIMIZE, IntPtr.Zero);
		}
		private void Version_Click(object sender, RoutedEventArgs e)
		{
			App.AboutDlg(Handle);
		}
		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		/// <summary>
		/// Popup placement callback that returns one placement at the target's top-left corner,
		/// with vertical as the primary axis.
		/// </summary>
		public System.Windows.Controls.Primitives.CustomPopupPlacement[] placePopup
			(System.Windows.Size popupSize, System.Windows.Size targetSize, Point offset)
		{
			var placement = new System.Windows.Controls.Primitives.CustomPopupPlacement 
				(new Point(0, 0), System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical);
			return new System.Windows.Controls.Primitives.CustomPopupPlacement[] {
				  placement
            };
        }

        /// <summary>
        /// Opens the menu from the window resources over this window. Alt+Space and the WndProc
        /// hook both call it.
        /// </summary>
        void ShowContextMenu()
		{
			ContextMenu ctx = SystemMenu;
			if(null == ctx)
				return;
			ctx.PlacementTarget = this;
			ctx.IsOpen = true;
		}
		/// <summary>
		/// Alt+Space arrives as a system key, so SystemKey is tested instead of Key. Marking it
		/// handled keeps the native system menu from opening.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if ((Keyboard.Modifiers == ModifierKeys.Alt) &&
				 (e.SystemKey == Key.Space))
			{
				ShowContextMenu();
				e.Handled = true;
				return;
			}
			base.OnKeyDown(e);
		}
		/// <summary>
		/// Hook added in MainWindow_Loaded. It always returns zero; the handled flag set by the
		/// helpers decides whether WPF goes on processing the message.
		/// </summary>
		IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			//※1) How displayed in added system menu
			Win32API.SystemMenu(ShowContextMenu, msg, wParam, ref handled);

			//※3) Theme change
			if (_Theme.CheckTheme(this, msg, lParam, false))
				handled = true;

			return System.IntPtr.Zero;
		}
		#endregion
		/// <summary>
		/// The hook needs the handle, so it is added here. LoadColumn runs only after the index is
		/// awaited, and a window closed during the await still has a null _vColmn. The area items
		/// are added before the saved text is restored.
		/// </summary>
		private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
            _Theme.Setup(this, false, true, false);

			HwndSource hw = HwndSource.FromHwnd(Handle);
			hw.AddHook(WndProc);

			await App.geoData.GetIndexList();
			LoadColumn();

			foreach (Geolonia.Local data in App.geoData.vIndex)
			{
				textArea.Items.Add(data.area);
			}

			string[] vTown = Properties.Settings.Default.Towns.Split(',');
			foreach (string town in vTown)
			{
				if (!string.IsNullOrEmpty(town))
					textTown.Items.Add(town);
			}

			textArea.Text = Properties.Settings.Default.Area;
			textCity.Text = Properties.Settings.Default.City;
			textTown.Text = Properties.Settings.Default.Town;

			// The title shows the total record count with group separators, e.g. 123456 gives
			// "123,456".
			Title = string.Format(Properties.Resources.M_TOTAL,
			Properties.Resources.T_APPNAME, App.geoData.vList.Count.ToString("#,0"));
			lblTotal.Content = string.Format(Properties.Resources.L_TOTAL, 0);
			btnMap.ToolTip = Properties.Resources.T_GOOGLE;
			lblLat.ToolTip = Properties.Resources.T_CLIPCOPY;
			lblLon.ToolTip = Properties.Resources.T_CLIPCOPY;
			btnMap.IsEnabled = false;

			//マウスホイールのスクロールを制御
			listView.SizeChanged += listView_SizeChanged;
			listView.PreviewMouseWheel += listView_PreviewMouseWheel;
			// Fits the stretch column once now that the column widths are restored.
			AdjustColumn();
		}
		/// <summary>
		/// Saves the layout as "Colum:" + for each original column i its current position +
		/// "Width:" + the width at each current position + "Sort:" + tag,0|1. With original columns
		/// A,B,C now shown as C,A,B, the Colum part is "1,2,0,".
		/// </summary>
		void SaveColumn()
		{
			GridView view = listView.View as GridView;
			GridViewColumnCollection columns = view.Columns;

			// 列情報の保存
			string idx = string.Empty; // Colum
			string width = string.Empty; // Width
			for (int i = 0; i < view.Columns.Count; i++)
			{
				idx += columns.IndexOf(_vColmn[i]).ToString();
				width += columns[i].ActualWidth.ToString("F0");
				idx += ",";
				width += ",";
			}

			// ソート情報の保存
			string srt = string.Empty; // Sort
			if (null != _CurSortCol)
			{
				srt = _CurSortCol.Tag as string;
				srt += (_CurAdorner.Direction == ListSortDirection.Ascending) ? ",0" : ",1";
			}
			Properties.Settings.Default.ColumInfo = "Colum:" + idx + "Width:" + width + "Sort:" + srt;
		}
		/// <summary>
		/// Rebuilds the layout from ColumInfo. It returns early and keeps the XAML layout when the
		/// markers are missing, there are too few entries or an entry does not parse. The trailing
		/// commas make each split one longer than the column count, which is why the check is "&lt;
		/// cnt".
		/// </summary>
		void LoadColumn()
		{
			GridView view = listView.View as GridView;
			int cnt = view.Columns.Count;

			_vColmn = new GridViewColumn[cnt];
			view.Columns.CopyTo(_vColmn, 0);
			string info = Properties.Settings.Default.ColumInfo;

			// 列情報・ソート情報の抽出
			int cls = info.IndexOf("Colum:");
			int wid = info.IndexOf("Width:");
			int fst = info.IndexOf("Sort:");
			if (0 > cls || 0 > wid)
				return;
			string[] col = info.Substring(cls + 6, wid - cls - 6).Split(',');
			// The Width piece runs to the end of the string, so its last element holds the Sort
			// text. Only the first cnt elements are parsed.
			string[] wdt = info.Substring(wid + 6).Split(',');
			// Without a Sort marker the one-element array fails the length check below, so no sort
			// is restored. An empty "Sort:" splits to one empty element, with the same result.
			string[] srt = (0 < fst) ? info.Substring(fst + 5).Split(',') : new string[1];

			if (col.Length < cnt || wdt.Length < cnt)
				return;

			// 列情報の整理
			int[] index = new int[cnt];
			int[] width = new int[cnt];
			for (int i = 0; i < cnt; i++)
			{
				if (!int.TryParse(col[i], out index[i]))
					return;
				if (!int.TryParse(wdt[i], out width[i]))
					return;
			}

			// 列情報の再構築
			view.Columns.Clear();
			for (int i = 0; i < cnt; i++)
			{
				// Finds the original column whose saved position is i. With saved positions 1,2,0,
				// position 0 takes C, position 1 takes A and position 2 takes B.
				int n = Array.IndexOf(index, i);
				if (0 > n)
					return;
				view.Columns.Add(_vColmn[n]);
			}
			GridViewColumnCollection columns = view.Columns;
			for (int i = 0; i < cnt; i++)
				columns[i].Width = width[i];

			// ソート情報の再構築
			if (2 != srt.Length)
				return;
			string name = srt[0];
			ListSortDirection dir = (srt[1] == "0" ? ListSortDirection.Ascending : ListSortDirection.Descending);
			GridViewColumnHeader head = null;
			// Finds the header whose Tag matches the saved name. The Tag is also the property name
			// handed to SortDescription.
			foreach (GridViewColumn col2 in view.Columns)
			{
				GridViewColumnHeader hd = col2.Header as GridViewColumnHeader;
				string tag = hd.Tag as string;
				if (name == tag)
				{
					head = hd;
					break;
				}
			}
			if (null == head)
				return;
			_CurSortCol = head;
			_CurAdorner = new SortAdorner(_CurSortCol, dir);
			AdornerLayer.GetAdornerLayer(_CurSortCol).Add(_CurAdorner);
			listView.Items.SortDescriptions.Add(new SortDescription(name, dir));
		}
		/// <summary>
		/// Suppresses the row context menu when nothing is selected.
		/// </summary>
		private void listView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if (0 == listView.SelectedItems.Count)
				e.Handled = true;
		}
		/// <summary>
		/// Dispatches on the menu item's Name. Other names do nothing.
		/// </summary>
		private void PopupCpy_Click(object sender, RoutedEventArgs e)
		{
			MenuItem popup = sender as MenuItem;
			if (null == popup)
				return;
			switch (popup.Name)
			{
				case "Gmap": OpenGoogleMap(); break;
				case "Clip": Copy2Clipbord(); break;
			}
		}
		/// <summary>
		/// Opens one browser map per selected row, so several selected rows open several pages.
		/// </summary>
		void OpenGoogleMap()
		{
			foreach (object data in listView.SelectedItems)
			{
				Geolonia.Data item = data as Geolonia.Data;
				// The map is opened at zoom level 18 with a marker at the point. The coordinates
				// are written with a decimal point whatever the culture.
				string dest = FormattableString.Invariant($"https://maps.google.com/maps?t=m&hl=ja&z=18&ll={item.latitude},{item.longitude}&q={item.latitude},{item.longitude}");
				Win32API.Execute(Handle, "open", dest, null, null, Win32API.ShowCommands.SW_SHOW);
			}
		}
		/// <summary>
		/// Builds one comma-separated line per selected row, in invariant culture so coordinates
		/// use a decimal point, e.g. "a,b,c,35.1,139.2\n".
		/// </summary>
		void Copy2Clipbord()
		{
			//クリップボードにSelectedItemの行データをコピー
			if (0 == listView.SelectedItems.Count)
				return;
			string cpyString = string.Empty;
			foreach (object data in listView.SelectedItems)
			{
				Geolonia.Data item = data as Geolonia.Data;
				cpyString += FormattableString.Invariant($"{item.Area},{item.City},{item.Town},{item.latitude},{item.longitude}\n");
			}
			Clipboard.SetDataObject(cpyString);
		}

		/// <summary>
		/// Uses the selected item, or the typed text when there is none, and matches an index area
		/// exactly. If nothing matches, the city list keeps its old items.
		/// </summary>
		private void textArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string area = textArea.SelectedItem as string;
			if (null == area)
				area = textArea.Text;

			var local = App.geoData.vIndex.Find(n => n.area == area);
			if (null == local)
				return;
			textCity.Items.Clear();
			foreach (string s in local.city)
			{
				textCity.Items.Add(s);
			}
		}
		/// <summary>
		/// Runs only when App.geoData.FindIndex accepts the area and city. The town acts as a
		/// substring filter on the returned records, which are appended to DataList.
		/// </summary>
		private async Task NetSearch(string area, string city, string town)
		{
			if (!App.geoData.FindIndex(area, city))
			{
				return;
			}
			var vList = await App.geoData.SearchData(area, city);
			if (!string.IsNullOrEmpty(town))
			{
				vList = vList.FindAll(n => 0 <= n.Town.IndexOf(town));
			}
			foreach (var data in vList)
			{
				DataList.Add(data);
			}
		}
		/// <summary>
		/// Each non-empty field becomes a substring condition on the matching record field, and the
		/// seven branches cover every non-empty combination. With all three fields empty vList
		/// stays null and nothing is added, but btnSearch_Click rejects that case first.
		/// </summary>
		private void DBSearch(string area, string city, string town)
		{
			List<Geolonia.Data> vList = null;
			if (!string.IsNullOrEmpty(area) && !string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.Area.IndexOf(area) && 0 <= n.City.IndexOf(city) && 0 <= n.Town.IndexOf(town)));
			else if (!string.IsNullOrEmpty(area) && !string.IsNullOrEmpty(city) && string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.Area.IndexOf(area) && 0 <= n.City.IndexOf(city)));
			else if (!string.IsNullOrEmpty(area) && string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.Area.IndexOf(area) && 0 <= n.Town.IndexOf(town)));
			else if (string.IsNullOrEmpty(area) && !string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.City.IndexOf(city) && 0 <= n.Town.IndexOf(town)));
			else if (!string.IsNullOrEmpty(area) && string.IsNullOrEmpty(city) && string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.Area.IndexOf(area)));
			else if (string.IsNullOrEmpty(area) && !string.IsNullOrEmpty(city) && string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.City.IndexOf(city)));
			else if (string.IsNullOrEmpty(area) && string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(town))
				vList = App.geoData.vList.FindAll(n => (0 <= n.Town.IndexOf(town)));
			if (null == vList)
				return;
			foreach (var data in vList)
			{
				DataList.Add(data);
			}
		}
		/// <summary>
		/// Empty input (after trimming) shows a warning and returns before the results are cleared.
		/// </summary>
		private async void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			string area = textArea.Text.Trim();
			string city = textCity.Text.Trim();
			string town = textTown.Text.Trim();
			if(string.IsNullOrEmpty(area) && string.IsNullOrEmpty(city) && string.IsNullOrEmpty(town))
			{
				MsgBox.Show(this, GeoSearch.Properties.Resources.W_SEARCH, GeoSearch.Properties.Resources.T_APPNAME,
				MessageBoxButton.OK, MessageBoxImage.Warning, new Rect());
				textArea.Focus();
				return;
			}

			// The town is added to the history only if it is not already there.
			if(!string.IsNullOrEmpty(town) && -1 == textTown.Items.IndexOf(town))
				textTown.Items.Add(town);

			var preCursor = Cursor;
			Cursor = System.Windows.Input.Cursors.Wait;
			DataList.Clear();

			//都道府県、市区町村が正しく入力されていればオンライン検索
			if(!string.IsNullOrEmpty(area) && !string.IsNullOrEmpty(city))
			{
				if(Keyboard.Modifiers != ModifierKeys.Shift)
					await NetSearch(area, city, town);
			}
			//DBから検索
			if(0 == DataList.Count)
			 	DBSearch(area, city, town);

			lblTotal.Content = string.Format(Properties.Resources.L_TOTAL, DataList.Count.ToString("#,0"));
			listView.Items.Refresh();
			Cursor = preCursor;
			// Runs after the results are loaded, because the row count decides whether a scroll
			// bar width is subtracted.
			AdjustColumn();

			// The selection and coordinate boxes are reset, since the old rows are gone.
			btnMap.IsEnabled = false;
			textLat.Text = string.Empty;
			textLon.Text = string.Empty;
			listView.SelectedItems.Clear();

			if (0 == DataList.Count)
			{
				MsgBox.Show(this, GeoSearch.Properties.Resources.E_NOTFOUND, GeoSearch.Properties.Resources.T_APPNAME,
				MessageBoxButton.OK, MessageBoxImage.Warning, new Rect());
				textArea.Focus();
				return;
			}
			else
			{
				listView.Focus();
			}
		}
		
		/// <summary>
		/// No selection clears the boxes. One row shows its coordinates in invariant culture.
		/// Several rows show "***" but keep the map button enabled, and it then opens every row.
		/// </summary>
		private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			switch(listView.SelectedItems.Count)
			{
				case 0:
					textLat.Text = string.Empty;
					textLon.Text = string.Empty;
					btnMap.IsEnabled = false;
					break;
				case 1:
					var item = listView.SelectedItem as Geolonia.Data;
					textLat.Text = string.Format(CultureInfo.InvariantCulture, "{0:f6}", item.latitude);
					textLon.Text = string.Format(CultureInfo.InvariantCulture, "{0:f6}", item.longitude);
					btnMap.IsEnabled = true;
					break;
				default:
					textLat.Text = "***";
					textLon.Text = "***";
					btnMap.IsEnabled = true;
					break;
			}
		}
		/// <summary>
		/// ControlLibrary.Libs.LVWheel decides whether the wheel event is consumed.
		/// </summary>
		private void listView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (ControlLibrary.Libs.LVWheel(sender as ListView, e))
			{
				e.Handled = true;
			}
		}
		private void listView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			AdjustColumn();
		}
		/// <summary>
		/// Makes the column whose header Tag is "local" take the width left over by the others.
		/// With a list 600 wide and other columns totalling 350, it gets 250. If there are more
		/// rows than ActualHeight/24, 17 is taken off for the scroll bar, giving 233. Results of 20
		/// or less are not applied.
		/// </summary>
		private void AdjustColumn()
		{
			GridView view = listView.View as GridView;
			double width = 0;
			GridViewColumn resizeCol = null;
			foreach (GridViewColumn column in view.Columns)
			{
				GridViewColumnHeader head = column.Header as GridViewColumnHeader;
				if ("local" == (string)head.Tag)
					resizeCol = column;
				else
					width += column.ActualWidth;
			}
			if (null == resizeCol)
				return;
			width = GetColumOffset(width);
			if (20 < width)
			{
				resizeCol.Width = width;
			}

			double GetColumOffset(double width)
			{
				width = listView.ActualWidth - width;
				if (0 == listView.Items.Count)
					return width;
				if (listView.ActualHeight / 24 < listView.Items.Count)
				{
					return width - 17; // デフォルトのスクロールバー幅
				}
				else
					return width;
			}
		}

		/// <summary>
		/// The modifier test is an exact match, so Ctrl+Shift+A or Ctrl+Shift+C are not caught.
		/// </summary>
		void MainWindow_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
			{
				listView.SelectAll();
				e.Handled = true;
			}
			if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
			{
				Copy2Clipbord();
				e.Handled = true;
			}
		}

		private void btnMap_Click(object sender, RoutedEventArgs e)
		{
			OpenGoogleMap();
		}

		/// <summary>
		/// Copies the boxes as shown, so a multi-row selection copies "***,***".
		/// </summary>
		private void lblLatLon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Clipboard.SetDataObject(textLat.Text + "," + textLon.Text + "\n");
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		/// <summary>
		/// Clicking the sorted column again toggles ascending to descending; any other click sorts
		/// ascending. The header Tag is used as the property name. Exceptions are swallowed, and
		/// the selected row is then scrolled back into view.
		/// </summary>
		private void SortClick(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader head = sender as GridViewColumnHeader;
			string field = head.Tag as string;

			try
			{
				if(null != _CurSortCol)
				{
					AdornerLayer.GetAdornerLayer(_CurSortCol).Remove(_CurAdorner);
					listView.Items.SortDescriptions.Clear();
				}

				ListSortDirection dir = ListSortDirection.Ascending;
				// For example, clicking an ascending column again gives descending, and clicking a
				// descending column again goes back to ascending.
				if(_CurSortCol == head && _CurAdorner.Direction == dir)
				{
					dir = ListSortDirection.Descending;
				}

				_CurSortCol = head;
				_CurAdorner = new SortAdorner(_CurSortCol, dir);
				AdornerLayer.GetAdornerLayer(_CurSortCol).Add(_CurAdorner);
				listView.Items.SortDescriptions.Add(new SortDescription(field, dir));

				listView.Items.Refresh();
			}
			catch
			{
			}

			if(listView.SelectedItem != null)
				listView.ScrollIntoView(listView.SelectedItem);
		}
	}
}
