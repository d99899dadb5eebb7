/*
 * Starts the WPF application: it sets DPI awareness, picks the UI culture from command-line flags,
 * hooks the color theme and loads a CSV file into the shared static geoData before showing the
 * main window. If the CSV fails to load, the app shows the error and shuts down without opening a
 * window. OnExit releases the theme hook, and AboutDlg fills the shared VerInfo to show the
 * version dialog.
 */
using ControlLibrary;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GeoSearch
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Geoloniaデータ
        /// </summary>
        public static Geolonia geoData { get; private set; } = new Geolonia();
        /// <summary>
        /// 作業フォルダ
        /// </summary>
        public static string WorkPath { get; private set; } = string.Empty;

        /// <summary>
        /// バージョン情報
        /// </summary>
        public static VersionInfo VerInfo { get; private set; } = new VersionInfo(System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// 起動時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // This runs before base.OnStartup and before any window is created, so every window in
            // the process gets per-monitor DPI scaling.
            Win32API.SetProcessDpiAwarenessContext(Win32API.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
            base.OnStartup(e);

            // 作業フォルダを取得しておく
            WorkPath = AssemblyData.GetFilePath(System.Reflection.Assembly.GetExecutingAssembly(), "");

            // 翻訳
            string lang = string.Empty;
            // Every argument is checked and the last matching flag wins, so "/en /ja" gives ja-JP.
            // Unknown arguments are ignored, and with no flag lang stays empty.
            foreach (string arg in e.Args)
            {
                // Lower-casing means "/JA" and "/Ja" match too.
                switch (arg.ToLower())
                {
                    case "/ja":
                        lang = "ja-JP";
                        break;
                    case "/en":
                        lang = "en-US";
                        break;
                    default:
                        break;
                }

            }
            GeoSearch.Properties.Resources.Culture = Lang.SetCultureInfo(lang);

            ColorTheme.DllHook(false, true);

            // GeoLoniaのデータを読む
            string csvPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly()!.Location)!, "Geolonia.csv");
            // The return skips the settings load and MainWindow, so after a failed load only the
            // message box appears.
            if (!geoData.LoadGeolonia(csvPath, out string err))
            {
                _ = MessageBox.Show(err, "ERROR", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                Current?.Shutdown();
                return;
            }

            GeoSearch.Properties.Settings.Default.LoadSetting();
            // An empty saved URL leaves the ApiUrl that geoData already had.
            if (!string.IsNullOrEmpty(GeoSearch.Properties.Settings.Default.ApiUrl))
                geoData.ApiUrl = GeoSearch.Properties.Settings.Default.ApiUrl;

            MainWindow win = new MainWindow();
            win.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // This undoes the ColorTheme.DllHook call made in OnStartup.
            ColorTheme.DllFree();

            base.OnExit(e);
        }

        // バージョン情報
        public static void AboutDlg(IntPtr hwnd)
        {
            // The title is rebuilt on each call from the current resource culture and the
            // assembly's version string.
            VerInfo.Title = GeoSearch.Properties.Resources.T_APPNAME + " Version " + VerInfo.VersionStr;
            VerInfo.VectorUrl = "https://downloads.example/soft/app.html";
            VerInfo.Copyright = "Copyright 2021-2026.";
            VerInfo.IconImage = new BitmapImage(new Uri("pack://application:,,,/Resources/GeoSearch.ico"));
            AboutDialog dlg = new AboutDialog(VerInfo);
            dlg.Show3(hwnd, null);
        }
    }
}
