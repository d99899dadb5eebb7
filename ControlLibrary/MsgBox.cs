namespace ControlLibrary
{
  using System;
  using System.Windows;
  using System.Windows.Interop;

  public static class MsgBox
  {
    /// <summary>
    /// A message box over owner, centred on the rectangle given in device pixels; an empty
    /// rectangle centres it on the owner.
    /// </summary>
    public static MessageBoxResult Show(Window owner, string text, string caption,
      MessageBoxButton button, MessageBoxImage image, Rect rect)
    {
      var hwnd = new WindowInteropHelper(owner).Handle;
      if (rect.Width <= 0 || rect.Height <= 0)
      {
        Win32API.GetWindowRect(hwnd, out var r);
        rect = new Rect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
      }

      // The box is moved when it is first activated, before it is drawn.
      IntPtr hook = IntPtr.Zero;
      Win32API.HookProc proc = (code, wParam, lParam) =>
      {
        if (code == Win32API.HCBT_ACTIVATE && hook != IntPtr.Zero)
        {
          Win32API.GetWindowRect(wParam, out var box);
          Win32API.SetWindowPos(wParam, IntPtr.Zero,
            (int)(rect.Left + (rect.Width - (box.Right - box.Left)) / 2),
            (int)(rect.Top + (rect.Height - (box.Bottom - box.Top)) / 2), 0, 0,
            Win32API.SWP_NOSIZE | Win32API.SWP_NOZORDER | Win32API.SWP_NOACTIVATE);
          Win32API.UnhookWindowsHookEx(hook);
          hook = IntPtr.Zero;
        }
        return Win32API.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
      };
      hook = Win32API.SetWindowsHookEx(Win32API.WH_CBT, proc, IntPtr.Zero, Win32API.GetCurrentThreadId());

      var result = MessageBox.Show(owner, text, caption, button, image);
      if (hook != IntPtr.Zero)
        Win32API.UnhookWindowsHookEx(hook);
      GC.KeepAlive(proc);
      return result;
    }
  }
}
