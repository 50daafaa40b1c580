/*
 * Stands in for a host by opening a window, then, once it is shown, initializing one tool with
 * that window's handle, logging an activate event, and activating the tool modally or modelessly.
 * When the window closes, a tool that is still visible is deactivated. Its handler then prints the
 * reported parameters and sends a metering tail that names the tool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talrotro.OfficeTools.CLRHost;
using Talrotro.OfficeTools.Tool;

namespace Talrotro.OfficeTools.Example
{
  /// <summary>
  /// Does the host's part: opens a window standing for the host's, then drives one tool through ITool.
  /// Usage: Example.exe [--modal] TOOL_ID [PARAMETER...]
  /// </summary>
  static class Program
  {
    class ExampleTool : ToolBase
    {
      public ExampleTool(bool modal)
      {
        IsModalTool = modal;
        Text = "Example tool";
      }
    }

    [STAThread]
    static void Main(string[] args)
    {
      // Only a first argument of --modal counts. For "--modal T1 x y", rest is [T1, x, y], toolID
      // is T1 and parameters are [x, y]; with no arguments the tool is ExampleTool.
      bool modal = args.FirstOrDefault() == "--modal";
      string[] rest = args.Skip(modal ? 1 : 0).ToArray();
      string toolID = rest.FirstOrDefault() ?? "ExampleTool";
      string[] parameters = rest.Skip(1).ToArray();

      ToolMetering.Register();
      var host = new Form { Text = "Host window", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 80, 800, 600) };
      var tool = new ExampleTool(modal);
      tool.OnDeactivateAction += reported =>
      {
        Console.WriteLine("OnDeactivateAction: " + (reported == null ? "(none)" : string.Join(" ", reported)));
        ToolMetering.SendMeteringTail(new KeyValuePair<string, string>("tool", toolID));
      };
      // Without this, closing the host would skip the deactivate handler and its metering tail.
      host.FormClosing += (sender, e) => { if (tool.Visible) tool.DeactivateAction(); };
      host.Shown += (sender, e) =>
      {
        tool.InitializeAction(null, host.Handle, toolID);
        ToolMetering.SendBevoEvent("Example", Guid.NewGuid(), true, "activate", toolID);
        if (modal)
        {
          tool.ActivateModal();
          Console.WriteLine("ActivateModal returned");
        }
        else
        {
          tool.ActivateAction(parameters);
        }
      };
      Application.Run(host);
    }
  }
}
