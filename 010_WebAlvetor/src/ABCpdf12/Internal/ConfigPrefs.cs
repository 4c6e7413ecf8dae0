/*
 * Holds a keyed collection of ConfigPref elements for .NET configuration, in two variants that
 * differ only in the ConfigOptions passed to the base constructor. The collection and every
 * element it creates share that options object, and Clone rebuilds a collection of the same
 * variant with cloned elements.
 */
using System;
using System.Xml.Serialization;
using System.Configuration;
using System.Diagnostics;
using System.Windows;

namespace WebAlvetor.ABCpdf12.Internal {
	abstract internal class ConfigPrefs : ConfigurationElementCollection {
		internal const string PrefsName0 = "preferences";
		internal const string PrefsName1 = "Preferences";
		internal ConfigOptions _options;
		abstract protected ConfigPrefs New();
		/// <summary>
		/// The private base constructor limits subclasses to these nested variants.
		/// </summary>
		internal sealed class Prefs0 : ConfigPrefs {
			/// <summary>
			/// Here _options is the static field declared below, which hides the inherited instance
			/// field.
			/// </summary>
			public Prefs0() : base(_options) { }
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			static readonly new ConfigOptions _options = new ConfigOptions(ConfigSection._prefsProp0, "Preference", "Section0", "pref");
			protected override ConfigPrefs New() {
				return new Prefs0();
			}
		}
		internal sealed class Prefs1 : ConfigPrefs {
			public Prefs1() : base(_options) { }
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			static readonly new ConfigOptions _options = new ConfigOptions(ConfigSection._prefsProp1, "pref", "Section0", "Preference");
			protected override ConfigPrefs New() {
				return new Prefs1();
			}
		}
		private ConfigPrefs(ConfigOptions options) {
			_options = options;
		}
		/// <summary>
		/// The configuration system calls this for each element it reads, so every element gets
		/// this collection's options.
		/// </summary>
		protected override ConfigurationElement CreateNewElement() {
			return new ConfigPref(_options, String.Empty, String.Empty);
		}
		/// <summary>
		/// The key returned here is what this[string] and Remove(string) look up.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement el) {
			return ((ConfigPref)el).Key;
		}
		public ConfigPref this[int index] {
			get { return (ConfigPref)BaseGet(index); }
			// Removing first makes the setter replace the element at index instead of inserting
			// before it.
			set {
				if (BaseGet(index) != null)
					BaseRemoveAt(index);
				BaseAdd(index, value);
			}
		}
		public ConfigPref this[string key] {
			get { return (ConfigPref)BaseGet(key); }
		}
		public int IndexOf(ConfigPref key) {
			return BaseIndexOf(key);
		}
		public void Add(ConfigPref key) {
			BaseAdd(key);
		}
		public void Remove(ConfigPref key) {
			// The index check makes removing an element that isn't in the collection do nothing.
			if (BaseIndexOf(key) >= 0)
				BaseRemove(key.Key);
		}
		public void RemoveAt(int index) {
			BaseRemoveAt(index);
		}
		public void Remove(string key) {
			BaseRemove(key);
		}
		public void Clear() {
			BaseClear();
		}
		public ConfigPrefs Clone() {
			// New returns an empty collection of the same variant, so the clone keeps this
			// collection's options.
			ConfigPrefs result = New();
			foreach (ConfigPref pref in this) result.Add(pref.Clone());
			return result;
		}
	}
}
