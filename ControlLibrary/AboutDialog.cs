namespace ControlLibrary
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Documents;
  using System.Windows.Interop;
  using System.Windows.Media;

  /// <summary>
  /// What the About dialog shows about a program.
  /// </summary>
  public class VersionInfo
  {
    public VersionInfo(Assembly assembly)
    {
      var v = assembly.GetName().Version;
      VersionStr = $"{v.Major}.{v.Minor}.{v.Build}";
      // Two digits per major, so 2.3.x gives 23; a minor of 10 or more reaches the next major's
      // range (1.12 and 2.2 both give 22).
      VersionNum = v.Major * 10 + v.Minor;
    }

    /// <summary>
    /// "major.minor.build"
    /// </summary>
    public string VersionStr { get; }
    /// <summary>
    /// major × 10 + minor
    /// </summary>
    public int VersionNum { get; }
    public string Title { get; set; } = string.Empty;
    public string VectorUrl { get; set; } = string.Empty;
    public string Copyright { get; set; } = string.Empty;
    public ImageSource IconImage { get; set; }
  }

  /// <summary>
  /// A modal window with the program's icon, title, copyright and download page.
  /// </summary>
  public class AboutDialog : Window
  {
    private readonly StackPanel _Panel = new StackPanel { Margin = new Thickness(12) };

    public AboutDialog(VersionInfo info)
    {
      Title = info.Title;
      ResizeMode = ResizeMode.NoResize;
      SizeToContent = SizeToContent.WidthAndHeight;
      ShowInTaskbar = false;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;

      // new Uri throws on an empty or relative string, so VectorUrl must hold an absolute URL
      // before the dialog is built.
      var link = new Hyperlink(new Run(info.VectorUrl)) { NavigateUri = new Uri(info.VectorUrl) };
      // A Hyperlink outside a navigation host does not navigate by itself; UseShellExecute is
      // needed for a URL to open in the default browser.
      link.RequestNavigate += (s, e) =>
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });

      _Panel.Children.Add(new Image { Source = info.IconImage, Width = 32, Height = 32, HorizontalAlignment = HorizontalAlignment.Left });
      _Panel.Children.Add(new TextBlock { Text = info.Title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 4) });
      _Panel.Children.Add(new TextBlock { Text = info.Copyright });
      _Panel.Children.Add(new TextBlock(link) { Margin = new Thickness(0, 4, 0, 0) });
      Content = _Panel;
    }

    /// <summary>
    /// Shows the dialog owned by the window owner, with the text of the stream when one is given.
    /// </summary>
    public bool? Show3(IntPtr owner, Stream text)
    {
      if (text != null)
      {
        // Disposing the reader also closes the caller's stream.
        using (var reader = new StreamReader(text))
          _Panel.Children.Add(new TextBox
          {
            Text = reader.ReadToEnd(), IsReadOnly = true, MaxHeight = 300, MaxWidth = 480, Margin = new Thickness(0, 8, 0, 0),
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto, TextWrapping = TextWrapping.Wrap
          });
      }
      // IsDefault and IsCancel together let both Enter and Esc close the dialog.
      var ok = new Button { Content = "OK", Width = 80, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
      ok.Click += (s, e) => Close();
      _Panel.Children.Add(ok);

      // The owner comes as a native handle, so it is set through the interop helper; it must be
      // set before ShowDialog for CenterOwner to apply.
      new WindowInteropHelper(this).Owner = owner;
      return ShowDialog();
    }
  }
}
