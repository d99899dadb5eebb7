namespace ControlLibrary
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using System.IO;
  using System.Net.Http;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;

  /// <summary>
  /// Small helpers shared by the programs: web requests, text cutting, settings values and list
  /// scrolling.
  /// </summary>
  public static class Libs
  {
    static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// The body of an HTTP GET as text. A failed request or a status other than success throws.
    /// </summary>
    public static Task<string> GetHtmlData(string url) =>
      client.GetStringAsync(url);

    /// <summary>
    /// The text between the first start in src and the first end after it; false when either is
    /// missing.
    /// </summary>
    public static bool GetText(out string text, string src, string start, string end)
    {
      text = string.Empty;
      int s = src.IndexOf(start, StringComparison.Ordinal);
      if (s < 0)
        return false;
      s += start.Length;
      int e = src.IndexOf(end, s, StringComparison.Ordinal);
      if (e < 0)
        return false;
      text = src.Substring(s, e - s);
      return true;
    }

    /// <summary>
    /// A value read from the settings file, or the current one when it does not parse.
    /// </summary>
    public static int CheckValue(string text, int current) =>
      int.TryParse(text, out int value) ? value : current;

    public static string CheckValue(string text, string current) =>
      text ?? current;

    /// <summary>
    /// Scrolls the list by whole rows for each wheel notch. False when the list has no
    /// ScrollViewer, so that the default scroll stays.
    /// </summary>
    public static bool LVWheel(ListView list, MouseWheelEventArgs e)
    {
      var viewer = FindScrollViewer(list);
      if (viewer == null)
        return false;
      int lines = Math.Max(1, Math.Abs(e.Delta) / Mouse.MouseWheelDeltaForOneLine) * SystemParameters.WheelScrollLines;
      for (int i = 0; i < lines; i++)
      {
        if (e.Delta > 0)
          viewer.LineUp();
        else
          viewer.LineDown();
      }
      return true;
    }

    static ScrollViewer FindScrollViewer(DependencyObject parent)
    {
      if (parent == null)
        return null;
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
      {
        var child = VisualTreeHelper.GetChild(parent, i);
        var found = child as ScrollViewer ?? FindScrollViewer(child);
        if (found != null)
          return found;
      }
      return null;
    }
  }

  public static class AssemblyData
  {
    /// <summary>
    /// The path of file in the assembly's folder; "" gives the folder itself.
    /// </summary>
    public static string GetFilePath(Assembly assembly, string file) =>
      Path.Combine(Path.GetDirectoryName(assembly.Location), file);
  }

  public static class Lang
  {
    /// <summary>
    /// True while the UI culture's language is Japanese.
    /// </summary>
    public static bool isJapan =>
      CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja";

    /// <summary>
    /// Makes the named culture ("" keeps the system's) the UI culture of the process and returns it.
    /// </summary>
    public static CultureInfo SetCultureInfo(string name)
    {
      var culture = string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : new CultureInfo(name);
      CultureInfo.DefaultThreadCurrentUICulture = culture;
      CultureInfo.CurrentUICulture = culture;
      return culture;
    }
  }

  public class ViewModelBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string name = null) =>
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
  }
}
