using System;
using System.Configuration;

namespace WebAlvetor.ABCpdf10.Internal
{
  /// ---------------------------------------------------------------------------------
  /// <summary>ConfigPref.</summary>
  /// ---------------------------------------------------------------------------------
  sealed class ConfigPref : ConfigurationElement
  {
    /// ---------------------------------------------------------------------------------
    /// <summary>Initializes an instance of the <see cref="ConfigPref">ConfigPref</see> class.</summary>
    /// <param name="inKey">The key by which the preference can be found.</param>
    /// <param name="inValue">The value associated with the preference.</param>
    /// ---------------------------------------------------------------------------------
    public ConfigPref(String inKey, String inValue)
    {
      // Both values go through the configuration property store, which the collection keys on.
      Key = inKey;
      Value = inValue;
    }

    [ConfigurationProperty("Key", IsRequired = true, IsKey = true)]
    /// ---------------------------------------------------------------------------------
    /// <summary>Gets or sets the preference key.</summary>
    /// ---------------------------------------------------------------------------------
    public string Key
    {
      get { return (string)this["Key"]; }
      set { this["Key"] = value; }
    }

    [ConfigurationProperty("Value", IsRequired = true)]
    /// ---------------------------------------------------------------------------------
    /// <summary>Gets or sets the preference value.</summary>
    /// ---------------------------------------------------------------------------------
    public string Value
    {
      get { return (string)this["Value"]; }
      set { this["Value"] = value; }
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Create a deep copy of this cfg pref instance.</summary>
    /// ---------------------------------------------------------------------------------
    public ConfigPref Clone()
    {
      // Only key and value are copied, so the copy is detached from the configuration file.
      return new ConfigPref(Key, Value);
    }
  }

  /// ---------------------------------------------------------------------------------
  /// <summary>ConfigPrefs.</summary>
  /// ---------------------------------------------------------------------------------
  sealed class ConfigPrefs : ConfigurationElementCollection
  {
    /// ---------------------------------------------------------------------------------
    /// <summary>Gets or sets the element at the specified index.</summary>
    /// ---------------------------------------------------------------------------------
    public new ConfigPref this[int index]
    {
      get { return (ConfigPref)BaseGet(index); }
      set
      {
        // Replaces any element already at that index before inserting the new one there.
        if (BaseGet(index) != null)
          BaseRemoveAt(index);
        BaseAdd(index, value);
      }
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Gets the element with the specified name.</summary>
    /// ---------------------------------------------------------------------------------
    public new ConfigPref this[string name]
    {
      // Lookup uses the key from GetElementKey; null when no element has that key.
      get { return (ConfigPref)BaseGet(name); }
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Returns the index of the specified module name.</summary>
    /// ---------------------------------------------------------------------------------
    public int IndexOf(ConfigPref module)
    {
      return BaseIndexOf(module);
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Adds a CfgPref to a CfgPrefs.</summary>
    /// ---------------------------------------------------------------------------------
    public void Add(ConfigPref module)
    {
      // Keys must be unique within the collection.
      BaseAdd(module);
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Removes a CfgPref from a CfgPrefs.</summary>
    /// ---------------------------------------------------------------------------------
    public void Remove(ConfigPref module)
    {
      // Removal goes by the element's key, and only when that element is itself in the collection.
      if (BaseIndexOf(module) >= 0) BaseRemove(module.Key);
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Removes a CfgPref from a CfgPrefs.</summary>
    /// ---------------------------------------------------------------------------------
    public void RemoveAt(int index)
    {
      BaseRemoveAt(index);
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Removes a CfgPref from a CfgPrefs.</summary>
    /// ---------------------------------------------------------------------------------
    public void Remove(string name)
    {
      BaseRemove(name);
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Removes all elements from collection.</summary>
    /// ---------------------------------------------------------------------------------
    public void Clear()
    {
      BaseClear();
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Create a deep copy of this prefs instance.</summary>
    /// ---------------------------------------------------------------------------------
    public ConfigPrefs Clone()
    {
      ConfigPrefs clone = new ConfigPrefs();
      // Each element is copied, so changing a value in the clone leaves the source unchanged.
      foreach (ConfigPref pref in this)
        clone.Add(pref.Clone());
      return clone;
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Creates a new ConfigPref instance.</summary>
    /// ---------------------------------------------------------------------------------
    protected override ConfigurationElement CreateNewElement()
    {
      // Empty key and value are placeholders that the configuration system fills when reading
      // elements.
      return new ConfigPref("", "");
    }

    /// ---------------------------------------------------------------------------------
    /// <summary>Gets the element key for a specified configuration element when overridden in a derived class.</summary>
    /// ---------------------------------------------------------------------------------
    protected override object GetElementKey(ConfigurationElement element)
    {
      // Key is the identity used for lookup, duplicate detection and removal.
      return ((ConfigPref)element).Key;
    }
  }

}
