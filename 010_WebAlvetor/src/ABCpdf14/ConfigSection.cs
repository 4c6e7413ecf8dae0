/*
 * A configuration section holding one preferences element, stored under either the "prefsV" or the
 * "prefs" name. Properties builds one static collection holding both names, PrefsProp chooses
 * which name an instance uses and caches it in _prefsProp, and Preferences reads and writes
 * through that choice.
 */
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf14 {
	/// <summary>
	/// ConfigSect Class.
	/// </summary>
	[Category("Component")]
	[Description("ConfigSect Class.")]
	public sealed class ConfigSection : ConfigurationSection {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		static ConfigurationPropertyCollection _properties;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ConfigurationProperty _prefsProp;

        /// <summary>
        /// ConfigSection.
        /// </summary>
        public ConfigSection() { }
		
		internal static readonly ConfigurationProperty _prefsProp0 = new ConfigurationProperty("prefsV", typeof(ConfigPrefs.Prefs0));
		internal static readonly ConfigurationProperty _prefsProp1 = new ConfigurationProperty("prefs", typeof(ConfigPrefs.Prefs1));
		
		protected override ConfigurationPropertyCollection Properties {
			get {
				if(_properties == null) {
					ConfigurationPropertyCollection propertyCollection = new ConfigurationPropertyCollection();
					propertyCollection.Add(_prefsProp0);
					propertyCollection.Add(_prefsProp1);
					// The barrier makes sure the collection is filled before other threads can see
					// it in _properties. A race may build it twice, which does no harm.
					Thread.MemoryBarrier();
					_properties = propertyCollection;
				}
				return _properties;
			}
		}
		
		static ConfigurationProperty PrefsProp(ConfigurationSection this_, out bool @default) {
			@default = false;
			ConfigSection ccs = this_ as ConfigSection;
			ConfigurationProperty prop = ccs == null ? null : ccs._prefsProp;
			if(prop == null) {
				PropertyInformationCollection infos = this_.ElementInformation.Properties;
				// When both names are set, "prefsV" wins. When neither is set, the caller is told
				// the value is a default, and "prefsV" is used.
				if(infos["prefsV"].ValueOrigin != PropertyValueOrigin.Default) prop = _prefsProp0;
				else if(infos["prefs"].ValueOrigin != PropertyValueOrigin.Default) prop = _prefsProp1;
				else {
					@default = true;
					prop = _prefsProp0;
				}
				if (ccs != null) ccs._prefsProp = prop;
			}
			return prop;
		}
		
		/// <summary>
		/// ConfigPrefs
		/// </summary>
		internal ConfigPrefs Preferences {
			get {
				bool def;
				return (ConfigPrefs)this[ConfigSection.PrefsProp(this, out def)];
			}
			set {
				bool def;
				if (ConfigSection.PrefsProp(this, out def) != value._options.PrefsProp) {
					// On a name switch, an explicitly set value under the old name is cleared
					// first.
					if(!def) this.SetPropertyValue(_prefsProp, null, false);
					_prefsProp = value._options.PrefsProp;
				}
				this.SetPropertyValue(_prefsProp, value, false);
			}
		}
	}
}
