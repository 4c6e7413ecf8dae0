/*
 * Keeps one process-wide copy of the preferences loaded from the application's configuration
 * section, and lets callers read and update values by key under a lock. The constructor loads and
 * clones the section once, and SetSection can swap in another section or clear it. While no
 * preferences are loaded, every Read and Write returns false.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace WebAlvetor.ABCpdf10.Internal
{
  sealed class ConfigSettings
  {
    public static readonly ConfigSettings Instance = new ConfigSettings();

    object SyncRoot { get { return this; } }

    ConfigSettings()
    {
      try
      {
        MSHtml.DocAddMSHtml.PrepareRegistry();
      }
      catch
      {
      }


      // Any failure while loading leaves mPrefs null, which makes IsAvailable false instead of
      // letting an exception escape the static initialiser.
      try
      {
        ConfigSection section = ConfigurationManager.GetSection(Product.ConfigSection) as ConfigSection;
        if (section != null)
        {
          mPrefs = section.Preferences.Clone();
        }
      }
      catch
      {
        mPrefs = null;
      }
    }

    public void SetSection(ConfigSection inSection)
    {
      lock (SyncRoot)
      {
        // Because the preferences are cloned, later Write calls change this copy and not the
        // elements of the section passed in.
        mPrefs = inSection == null ? null : inSection.Preferences.Clone();
      }
    }

    public bool IsAvailable
    {
      get { return mPrefs != null; }
    }

    public bool Read(String inName, out Int32 outValue)
    {
      lock (SyncRoot)
      {
        ConfigPref list = GetPreference(inName);
        if (list == null)
        {
          outValue = 0;
          return false;
        }
        var value = list.Value;
        return Utilities.TryParseInt32(value, out outValue);
      }
    }

    /// <summary>
    /// Only updates a key that already exists and never adds one; the number is stored with
    /// invariant formatting, so 1500 becomes "1500" whatever the current culture.
    /// </summary>
    public bool Write(String inName, Int32 inValue)
    {
      lock (SyncRoot)
      {
        ConfigPref list = GetPreference(inName);
        if (list == null)
          return false;

        list.Value = inValue.ToString(NumberFormatInfo.InvariantInfo);
        return true;
      }
    }

    public bool Read(String inName, out String outValue)
    {
      lock (SyncRoot)
      {
        ConfigPref list = GetPreference(inName);
        if (list == null)
        {
          outValue = null;
          return false;
        }
        outValue = list.Value;
        return true;
      }
    }

    public bool Write(String inName, String inValue)
    {
      lock (SyncRoot)
      {
        ConfigPref list = GetPreference(inName);
        if (list == null)
          return false;

        list.Value = inValue;
        return true;
      }
    }

    ConfigPref GetPreference(String inName)
    {
      if (!IsAvailable)
        return null;
      return mPrefs[inName];
    }

    ConfigPrefs mPrefs;
  }
}
