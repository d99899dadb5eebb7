namespace ControlLibrary
{
  using System;
  using System.Runtime.InteropServices;
  using System.Windows;
  using System.Windows.Interop;

  /// <summary>
  /// The Win32 WINDOWPLACEMENT, laid out flat so that it passes to Get/SetWindowPlacement.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct WINDOWPLACEMENT
  {
    public int length;
    public int flags;
    public int showCmd;
    public int ptMinPosition_x;
    public int ptMinPosition_y;
    public int ptMaxPosition_x;
    public int ptMaxPosition_y;
    public int rcNormalPosition_left;
    public int rcNormalPosition_top;
    public int rcNormalPosition_right;
    public int rcNormalPosition_bottom;

    /// <summary>
    /// Sets length to the struct's size and every other field to v.
    /// </summary>
    public void Init(int v)
    {
      flags = showCmd = ptMinPosition_x = ptMinPosition_y = ptMaxPosition_x = ptMaxPosition_y = v;
      rcNormalPosition_left = rcNormalPosition_top = rcNormalPosition_right = rcNormalPosition_bottom = v;
      length = Marshal.SizeOf<WINDOWPLACEMENT>();
    }

    /// <summary>
    /// True when the normal rectangle has no width or no height.
    /// </summary>
    public bool IsEmpty() =>
      rcNormalPosition_right <= rcNormalPosition_left || rcNormalPosition_bottom <= rcNormalPosition_top;

    /// <summary>
    /// The fields in order, comma-separated; TryParse reads them back.
    /// </summary>
    public string ToCsvString() =>
      string.Join(",", MemoryMarshal.Cast<WINDOWPLACEMENT, int>(new[] { this }).ToArray());

    public static bool TryParse(string csv, out WINDOWPLACEMENT placement)
    {
      placement = default;
      var texts = csv.Split(',');
      var values = new int[Marshal.SizeOf<WINDOWPLACEMENT>() / sizeof(int)];
      if (texts.Length != values.Length)
        return false;
      for (int i = 0; i < values.Length; i++)
      {
        if (!int.TryParse(texts[i], out values[i]))
          return false;
      }
      placement = MemoryMarshal.Cast<int, WINDOWPLACEMENT>(values)[0];
      return true;
    }
  }

  public static class DpiHelper
  {
    /// <summary>
    /// The window's DPI over 96.
    /// </summary>
    public static double GetDisplayScaleFactor(IntPtr hwnd) =>
      Win32API.GetDpiForWindow(hwnd) / 96.0;
  }

  public static class Win32API
  {
    public const int DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;
    public const int GWL_STYLE = -16;
    public const uint SWP_NOSIZE = 0x0001;
    public const uint SWP_NOZORDER = 0x0004;
    public const uint SWP_NOACTIVATE = 0x0010;
    public const int WM_SYSCOMMAND = 0x0112;
    public const int SC_SIZE = 0xF000;
    public const int SC_MOVE = 0xF010;
    public const int SC_MINIMIZE = 0xF020;
    public const int SC_MAXIMIZE = 0xF030;
    public const int SC_RESTORE = 0xF120;
    internal const int WH_CBT = 5;
    internal const int HCBT_ACTIVATE = 5;
    const int WM_NCRBUTTONUP = 0x00A5;
    const int HTCAPTION = 2;
    const int HTSYSMENU = 3;
    const int WM_NCLBUTTONDOWN = 0x00A1;
    const int SW_SHOWNORMAL = 1;
    const int SW_SHOWMINIMIZED = 2;
    const int SW_SHOWMAXIMIZED = 3;
    const int SPI_GETWORKAREA = 0x0030;

    [Flags]
    public enum WindowStyle : uint
    {
      WS_MAXIMIZEBOX = 0x00010000,
    }

    public enum ShowCommands
    {
      SW_SHOW = 5,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
      public int Left, Top, Right, Bottom;
    }

    internal delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// The value is one of the DPI_AWARENESS_CONTEXT_* handles.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool SetProcessDpiAwarenessContext(IntPtr value);

    [DllImport("user32.dll")]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
    static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
    static extern int GetWindowLong32(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);
    [DllImport("user32.dll")]
    static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);
    [DllImport("user32.dll")]
    static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);
    [DllImport("user32.dll")]
    static extern bool SystemParametersInfo(int uiAction, int uiParam, out RECT pvParam, int fWinIni);
    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
    [DllImport("user32.dll")]
    internal static extern uint GetDpiForWindow(IntPtr hwnd);
    [DllImport("user32.dll")]
    internal static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
    [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")]
    internal static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);
    [DllImport("user32.dll")]
    internal static extern bool UnhookWindowsHookEx(IntPtr hhk);
    [DllImport("user32.dll")]
    internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
    [DllImport("kernel32.dll")]
    internal static extern int GetCurrentThreadId();
    [DllImport("dwmapi.dll")]
    internal static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

    /// <summary>
    /// GetWindowLongPtr in a 64-bit process, GetWindowLong in a 32-bit one.
    /// </summary>
    public static IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex) =>
      IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, nIndex) : (IntPtr)GetWindowLong32(hWnd, nIndex);

    public static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, uint dwNewLong) =>
      IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, (IntPtr)dwNewLong) : (IntPtr)SetWindowLong32(hWnd, nIndex, (int)dwNewLong);

    /// <summary>
    /// The window's placement as WINDOWPLACEMENT.ToCsvString(), or def when it cannot be read.
    /// </summary>
    public static string GetWindowPosition(Window window, string def)
    {
      var wp = new WINDOWPLACEMENT();
      wp.Init(0);
      return GetWindowPlacement(new WindowInteropHelper(window).Handle, ref wp) ? wp.ToCsvString() : def;
    }

    /// <summary>
    /// Restores a placement written by GetWindowPosition: with size false only the position, with
    /// maximize false a maximized state as normal. A minimized state comes back as normal. False,
    /// with nothing changed, for an unreadable or empty placement.
    /// </summary>
    public static bool SetWindowPosition(string placement, Window window, bool size, bool maximize)
    {
      if (!WINDOWPLACEMENT.TryParse(placement, out var wp) || wp.IsEmpty())
        return false;
      var hwnd = new WindowInteropHelper(window).Handle;
      if (!size)
      {
        var current = new WINDOWPLACEMENT();
        current.Init(0);
        if (!GetWindowPlacement(hwnd, ref current))
          return false;
        wp.rcNormalPosition_right = wp.rcNormalPosition_left + current.rcNormalPosition_right - current.rcNormalPosition_left;
        wp.rcNormalPosition_bottom = wp.rcNormalPosition_top + current.rcNormalPosition_bottom - current.rcNormalPosition_top;
      }
      if (wp.showCmd == SW_SHOWMINIMIZED || (!maximize && wp.showCmd == SW_SHOWMAXIMIZED))
        wp.showCmd = SW_SHOWNORMAL;
      wp.length = Marshal.SizeOf<WINDOWPLACEMENT>();
      wp.flags = 0;
      return SetWindowPlacement(hwnd, ref wp);
    }

    /// <summary>
    /// The primary screen's work area in device pixels.
    /// </summary>
    public static Rect GetPrimaryScreen()
    {
      SystemParametersInfo(SPI_GETWORKAREA, 0, out RECT r, 0);
      return new Rect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
    }

    /// <summary>
    /// For a window procedure: where Windows would open its own system menu (a right click on the
    /// title bar, a click on the window icon), calls show instead and marks the message handled.
    /// </summary>
    public static void SystemMenu(Action show, int msg, IntPtr wParam, ref bool handled)
    {
      int hit = (int)wParam;
      if ((msg == WM_NCRBUTTONUP && (hit == HTCAPTION || hit == HTSYSMENU)) ||
          (msg == WM_NCLBUTTONDOWN && hit == HTSYSMENU))
      {
        show();
        handled = true;
      }
    }

    /// <summary>
    /// ShellExecute; true when it started.
    /// </summary>
    public static bool Execute(IntPtr hwnd, string verb, string file, string parameters, string directory, ShowCommands show) =>
      (long)ShellExecute(hwnd, verb, file, parameters, directory, show) > 32;
  }
}
