/*
 * Captures what ToolMetering logs through NLog in memory and checks the text of each record: the
 * version and pairs on tails, the arguments on events, and the application id after registering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;
using Talrotro.OfficeTools.Tool;

namespace Talrotro.OfficeTools.Tests
{
  public class MeteringTests
  {
    readonly MemoryTarget _records = new MemoryTarget { Layout = "${message}" };

    public MeteringTests()
    {
      // xUnit builds a new instance for each test, so each test logs into its own empty target;
      // the registry value is the version the tail is expected to carry.
      SimpleConfigurator.ConfigureForTargetLogging(_records, LogLevel.Info);
      Registry.CurrentUser.CreateSubKey(@"Software\Talrotro\OfficeTools").SetValue("OTVersion", "7.1.2");
    }

    string NextRecord()
    {
      // Waits up to five seconds, since the record may be written from another thread, then
      // requires exactly one record.
      Assert.True(SpinWait.SpinUntil(() => _records.Logs.Count > 0, 5000));
      return _records.Logs.Single();
    }

    [Fact]
    public void MeteringTailCarriesRegistryVersionAndEveryPair()
    {
      ToolMetering.SendMeteringTail(new KeyValuePair<string, string>("tool", "T1"), new KeyValuePair<string, string>("count", "3"));

      Assert.EndsWith("version=7.1.2 tool=T1 count=3", NextRecord());
    }

    [Fact]
    public void BevoEventCarriesItsArguments()
    {
      var guid = System.Guid.NewGuid();
      ToolMetering.SendBevoEvent("Excel", guid, true, "open", "T1");

      Assert.EndsWith("ui=Excel guid=" + guid + " new_session=True action=open value=T1", NextRecord());
    }

    [Fact]
    public void RecordsAfterRegisterCarryTheApplicationId()
    {
      ToolMetering.Register();
      ToolMetering.SendMeteringTail();

      Assert.StartsWith("tail app_id=20061017 ", NextRecord());
    }
  }
}
