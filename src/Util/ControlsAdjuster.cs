using System.Drawing;
using System.Windows.Forms;

namespace Talrotro.Util
{
  /// <summary>
  /// Adjusts forms designed at 96 DPI to the screen's resolution.
  /// </summary>
  public static class ControlsAdjuster
  {
    const float DESIGN_DPI = 96f;

    /// <summary>
    /// Scales the form's font, and the form with it, by the screen's DPI over 96.
    /// </summary>
    public static void AdjustFontForResolution(Form form)
    {
      float factor;
      using (Graphics screen = Graphics.FromHwnd(System.IntPtr.Zero))
      {
        factor = screen.DpiX / DESIGN_DPI;
      }
      if (factor == 1f) return;

      form.Font = new Font(form.Font.FontFamily, form.Font.Size * factor, form.Font.Style);
      form.Scale(new SizeF(factor, factor));
    }
  }
}
