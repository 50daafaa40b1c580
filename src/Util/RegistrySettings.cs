using Microsoft.Win32;

namespace Talrotro.Util
{
  /// <summary>
  /// A string value under the product's registry key, current user.
  /// </summary>
  public class RegistryValue
  {
    internal const string KEY = @"HKEY_CURRENT_USER\Software\Talrotro\OfficeTools";

    readonly string _name;

    public RegistryValue(string name)
    {
      _name = name;
    }

    public string Value
    {
      get { return Registry.GetValue(KEY, _name, null) as string; }
    }
  }

  /// <summary>
  /// The product's settings in the registry.
  /// </summary>
  public static class RegistrySettings
  {
    /// <summary>
    /// The installed product version.
    /// </summary>
    public static readonly RegistryValue OTVersion = new RegistryValue("OTVersion");
  }

  /// <summary>
  /// The API's settings in the registry.
  /// </summary>
  public static class ApiRegistrySettings
  {
    /// <summary>
    /// Whether tools keep the window the user opened on top of the SDI 2013 windows.
    /// </summary>
    public static bool IsEnabledForSDI2013ZOrder
    {
      get { return System.Convert.ToInt32(Registry.GetValue(RegistryValue.KEY, "SDI2013ZOrder", 0) ?? 0) != 0; }
    }
  }
}
