/*
 * Forwards metering and usage events to the adaptor's own ToolMetering class and registers a
 * Registration object with it. The static methods keep no state, and each call passes its
 * arguments straight through.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using NLog;
using ApiV3DataAdaptor.Metering;
using ApiV3DataAdaptor;
using Talrotro.Util;

namespace Talrotro.OfficeTools.Tool
{
   public class ToolMetering
   {
      const int APP_ID_MAGIC = 20061017;

      private const string API_STATS_GUID = "804B4E5E-DD23-412c-8DC6-3ED45E38981D";

      private const string FEATURE = "excel_data_api";

      private const string PRODUCT_KEY = "product";
      private const string PRODUCT_VALUE = "OfficeTools";

      private const string PRODUCT_VER_KEY = "product_ver";

      public static void SendMeteringTail(
        params KeyValuePair<string, string>[] tailList)
      {
         // Each call reads the version again from RegistrySettings.OTVersion and forwards the tail
         // pairs unchanged.
         ApiV3DataAdaptor.Metering.ToolMetering.SendMeteringTailAsync(RegistrySettings.OTVersion.Value, tailList);
      }

      public static void SendBevoEvent(string uiAppName, Guid guid,
        bool isNewSession, string action, string value = "")
      {
         ApiV3DataAdaptor.Metering.ToolMetering.SendBevoEvent(uiAppName, guid, isNewSession, action, value);
      }

      public static void Register()
      {
         ApiV3DataAdaptor.Metering.ToolMetering.Register(new Registration());
      }

      class Registration
      {
         void QueryAppInfo(object caller)
         {
            // The lookup uses the caller's runtime type and matches only non-public instance
            // methods, so a public or static SetAppId is not found.
            MethodInfo mi = caller.GetType().GetMethod("SetAppId", BindingFlags.Instance | BindingFlags.NonPublic);
            // BitConverter gives the four bytes of the int in the machine's byte order.
            byte[] bytes = BitConverter.GetBytes(APP_ID_MAGIC);

            mi.Invoke(caller, new object[] { bytes });
         }
      }
   }
}
