/*
 * Drives ToolBase subclasses against a real host form shown at 100,80 with a size of 600 by 400.
 * Parallel runs are off for the assembly, because one test rewrites the process's config file and
 * the metering tests reconfigure NLog globally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Talrotro.OfficeTools.CLRHost;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.Tests
{
  public class ToolTests : IDisposable
  {
    class TestTool : ToolBase
    {
      public TestTool(bool modal)
      {
        IsModalTool = modal;
      }
    }

    readonly Form _host = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 80, 600, 400) };

    public ToolTests()
    {
      _host.Show();
      // Pumps pending messages so the host is actually on screen before a tool is placed over it.
      Application.DoEvents();
    }

    public void Dispose()
    {
      _host.Dispose();
    }

    [Fact]
    public void ModelessToolIsShownOwnedAndCentredOverItsOwner()
    {
      var tool = new TestTool(false);
      tool.InitializeAction(null, _host.Handle, "T1");
      // A second initialization is expected to be ignored, so the owner and ToolID stay those of
      // the first call.
      tool.InitializeAction(null, IntPtr.Zero, "T2");
      tool.ActivateAction(new[] { "a" });

      Assert.True(tool.Visible);
      Assert.Same(_host, tool.Owner);
      Assert.Equal("T1", tool.ToolID);
      // For a tool 300 wide and 200 high, this gives (250, 180), centred over the host.
      Assert.Equal(new Point(100 + (600 - tool.Width) / 2, 80 + (400 - tool.Height) / 2), tool.Location);
      tool.DeactivateAction();
    }

    [Fact]
    public void DeactivateActionClosesTheToolAndReportsTheActivationParameters()
    {
      var tool = new TestTool(false);
      string[] reported = null;
      tool.OnDeactivateAction += parameters => reported = parameters;
      tool.InitializeAction(null, _host.Handle, "T1");
      tool.ActivateAction(new[] { "a", "b" });
      tool.DeactivateAction();

      Assert.False(tool.Visible);
      Assert.Equal(new[] { "a", "b" }, reported);
    }

    [Fact]
    public void ModalToolShowsOnlyAsDialogAndOptionsRereadTheSettings()
    {
      var tool = new TestTool(true);
      tool.InitializeAction(null, _host.Handle, "Talrotro.Options");
      tool.ActivateAction(new string[0]);
      Assert.False(tool.Visible);

      string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
      string saved = File.Exists(config) ? File.ReadAllText(config) : null;
      // Load rewrites the config with a non-numeric InteropCount and queues Close so the dialog
      // returns. The expected FormatException shows that the Options tool rereads the file as it
      // is on disk.
      tool.Load += (sender, e) =>
      {
        File.WriteAllText(config, "<configuration><appSettings><add key=\"InteropCount\" value=\"many\" /></appSettings></configuration>");
        tool.BeginInvoke(new Action(tool.Close));
      };
      try
      {
        Assert.Throws<FormatException>(() => tool.ActivateModal());
      }
      finally
      {
        if (saved == null) File.Delete(config); else File.WriteAllText(config, saved);
      }
    }
  }
}
