using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.Linq;
using System.Reflection;

namespace Talrotro.Util
{
  /// <summary>
  /// Until disposed, ConfigurationManager.AppSettings reads a config file as it stands on disk now.
  /// </summary>
  public sealed class AppSettingsWrapper : IInternalConfigSystem, IDisposable
  {
    // The configuration system behind ConfigurationManager, on .NET Framework and on Mono alike.
    static readonly FieldInfo CONFIG_SYSTEM = typeof(ConfigurationManager)
      .GetFields(BindingFlags.NonPublic | BindingFlags.Static)
      .First(f => f.FieldType == typeof(IInternalConfigSystem));

    readonly NameValueCollection _appSettings = new NameValueCollection();
    readonly IInternalConfigSystem _previous;

    /// <summary>
    /// Reads configFile, or the application's own config file when it is null.
    /// </summary>
    public static IDisposable Set(string configFile)
    {
      return new AppSettingsWrapper(configFile ?? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
    }

    AppSettingsWrapper(string configFile)
    {
      var map = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
      Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
      foreach (KeyValueConfigurationElement setting in configuration.AppSettings.Settings)
      {
        _appSettings[setting.Key] = setting.Value;
      }
      // Reading a section first makes .NET Framework set up its own system before it is replaced.
      ConfigurationManager.GetSection("appSettings");
      _previous = (IInternalConfigSystem)CONFIG_SYSTEM.GetValue(null);
      CONFIG_SYSTEM.SetValue(null, this);
    }

    public void Dispose()
    {
      CONFIG_SYSTEM.SetValue(null, _previous);
    }

    object IInternalConfigSystem.GetSection(string configKey)
    {
      return configKey == "appSettings" ? _appSettings : _previous.GetSection(configKey);
    }

    void IInternalConfigSystem.RefreshConfig(string sectionName)
    {
      _previous.RefreshConfig(sectionName);
    }

    bool IInternalConfigSystem.SupportsUserConfig
    {
      get { return _previous.SupportsUserConfig; }
    }
  }
}
