// Stand-in for the data adaptor's metering (ApiV3DataAdaptor.Metering), which is not to be had here.
// It delivers each record as one line through NLog; the host's NLog configuration decides where it goes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NLog;

namespace ApiV3DataAdaptor.Metering
{
   /// <summary>
   /// Delivers metering tails and events, each carrying the application id learned at registration.
   /// </summary>
   public static class ToolMetering
   {
      private static readonly Logger LOGGER = LogManager.GetLogger("ApiV3DataAdaptor.Metering");

      private static volatile string _appId = "";

      /// <summary>
      /// Asks the registration for the application id through its non-public QueryAppInfo.
      /// </summary>
      public static void Register(object registration)
      {
         MethodInfo mi = registration.GetType().GetMethod("QueryAppInfo", BindingFlags.Instance | BindingFlags.NonPublic);
         mi.Invoke(registration, new object[] { new AppInfo() });
      }

      public static Task SendMeteringTailAsync(string productVersion, params KeyValuePair<string, string>[] tail)
      {
         string pairs = string.Concat(tail.Select(pair => " " + pair.Key + "=" + pair.Value));
         return Task.Run(() => LOGGER.Info("tail app_id={0} version={1}{2}", _appId, productVersion, pairs));
      }

      public static void SendBevoEvent(string uiAppName, Guid guid, bool isNewSession, string action, string value)
      {
         LOGGER.Info("event app_id={0} ui={1} guid={2} new_session={3} action={4} value={5}",
            _appId, uiAppName, guid, isNewSession, action, value);
      }

      /// <summary>
      /// Handed to the registration, which passes the id to SetAppId as its raw bytes.
      /// </summary>
      private class AppInfo
      {
         void SetAppId(byte[] id)
         {
            _appId = BitConverter.ToInt32(id, 0).ToString();
         }
      }
   }
}
