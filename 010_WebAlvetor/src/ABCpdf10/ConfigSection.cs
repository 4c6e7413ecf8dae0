/*
 * Declares the configuration section whose one Preferences element holds a key/value collection;
 * ConfigSettings looks it up by name and clones that collection.
 */
using System.Configuration;

namespace WebAlvetor.ABCpdf10
{
  using Internal;

  /// ---------------------------------------------------------------------------------
  /// <summary>ConfigSect Class.</summary>
  /// ---------------------------------------------------------------------------------
  [System.ComponentModel.Category("Component")]
  [System.ComponentModel.Description("ConfigSect Class.")]
  public sealed class ConfigSection : ConfigurationSection
  {
    [ConfigurationProperty("Preferences")]
    internal ConfigPrefs Preferences
    {
      // The base indexer returns the element built from the "Preferences" child, cast to the
      // collection type.
      get { return (ConfigPrefs)this["Preferences"]; }
      set { this["Preferences"] = value; }
    }
  }

}
