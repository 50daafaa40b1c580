using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Talrotro.Util
{
  /// <summary>
  /// Places and stacks forms against native windows of the host.
  /// </summary>
  public static class WindowLocation
  {
    const uint SWP_NOSIZE = 0x0001;
    const uint SWP_NOMOVE = 0x0002;
    const uint SWP_NOACTIVATE = 0x0010;

    [StructLayout(LayoutKind.Sequential)]
    struct RECT
    {
      public int Left, Top, Right, Bottom;
    }

    [DllImport("user32.dll")]
    static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);

    [DllImport("user32.dll")]
    static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, uint flags);

    /// <summary>
    /// Returns the top-left that centres a window of the given size over the owner window, kept
    /// inside the working area of the screen that holds the owner.
    /// </summary>
    public static Point SetWindowLocation(IntPtr hwndOwner, int width, int height)
    {
      RECT rect;
      GetWindowRect(hwndOwner, out rect);
      Rectangle owner = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
      Rectangle area = Screen.FromRectangle(owner).WorkingArea;
      int x = owner.Left + (owner.Width - width) / 2;
      int y = owner.Top + (owner.Height - height) / 2;
      return new Point(Math.Max(area.Left, Math.Min(x, area.Right - width)),
                       Math.Max(area.Top, Math.Min(y, area.Bottom - height)));
    }

    /// <summary>
    /// Stacks the window after hwndInsertAfter without moving, sizing or activating it;
    /// IntPtr.Zero puts it on top.
    /// </summary>
    public static void SetWindowZOrder(IntPtr hwnd, IntPtr hwndInsertAfter)
    {
      SetWindowPos(hwnd, hwndInsertAfter, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
    }
  }

  /// <summary>
  /// A native window handle as an <see cref="IWin32Window"/>, to serve as owner of a form.
  /// </summary>
  public class WindowHandleAdapter : IWin32Window
  {
    public WindowHandleAdapter(IntPtr handle)
    {
      Handle = handle;
    }

    public IntPtr Handle { get; private set; }
  }

  /// <summary>
  /// Window message and window long constants of user32.
  /// </summary>
  public static class MessageConstants
  {
    public const int WM_ACTIVATE = 0x0006;
    public const int GWL_HWNDPARENT = -8;
  }
}
