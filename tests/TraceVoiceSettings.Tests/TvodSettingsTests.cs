using System;
using System.IO;
using System.Windows.Forms;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.Utilities;
using Trace.VoiceOnDemand.Settings;
using Xunit;

// Runs under Xvfb: the form needs a display. The ProgramData settings file has a fixed place
// (/usr/share/TraceVoice under Mono): a file already there is kept in the temporary folder and put
// back afterwards. The per-account file goes to the temporary folder through XDG_DATA_HOME.
public class TvodSettingsTests : IDisposable {
	private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	private readonly string file = Path.Combine(SettingsManager5.ProgramDataTraceVoiceDirectory.FullName, "ApplicationSettings.xml");
	private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

	public TvodSettingsTests() {
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
		if (File.Exists(file))
			File.Move(file, Path.Combine(dir, "kept.xml"));
	}

	public void Dispose() {
		File.Delete(file);
		if (File.Exists(Path.Combine(dir, "kept.xml")))
			File.Move(Path.Combine(dir, "kept.xml"), file);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
		Directory.Delete(dir, true);
	}

	private class Settings : TvodSettings {
		public Settings() { Show(); }
		public string this[string name] {
			get { return Controls[name].Text; }
			set { Controls[name].Text = value; }
		}
		public ProxyEnum Proxy { set { ((ComboBox)Controls["proxyAvailability"]).SelectedIndex = (int)value - 1; } }
		public void Save() { ((Button)Controls["saveSettings"]).PerformClick(); }
	}

	[Fact]
	public void SavedSettingsAreReadAsTraceVoiceReadsThem() {
		const string url = "http://127.0.0.1:8085/TraceVoiceServices/TraceService.asmx";
		using (Settings form = new Settings()) {
			form["webServiceUrl"] = url;
			form.Proxy = ProxyEnum.UserDefined;
			form["proxyName"] = "http://127.0.0.1:3128";
			form["proxyPassword"] = "secret";
			form.Save();
			Assert.True(form.IsDisposed);
		}
		// Read as Trace Voice's AppSettings, VoiceApi and Program read them.
		SettingsManager5 settings = new SettingsManager5();
		Assert.Equal(url, settings.GetApplicationSetting(ApplicationSettingsEnum.WebServiceUrl, string.Empty));
		Assert.Equal(ProxyEnum.UserDefined, (ProxyEnum)settings.GetApplicationSetting(ApplicationSettingsEnum.ProxyAvailability, 1));
		Assert.Equal("secret", Encryption.DecryptString(settings.GetApplicationSetting(ApplicationSettingsEnum.ProxyPassword, string.Empty)));
		// A setting left untouched is not written: Trace Voice reads no protocol key at all.
		Assert.Null(settings.GetApplicationSetting(ApplicationSettingsEnum.EpicURLProtocolKey, null));
		using (Settings form = new Settings()) {
			Assert.Equal(url, form["webServiceUrl"]);
			Assert.Equal("secret", form["proxyPassword"]);
		}
	}

	[Theory]
	[InlineData("", ProxyEnum.UserDefined, "Proxy server is required")]
	[InlineData("server/TraceService.asmx", ProxyEnum.None, "Web service URL must be a full address")]
	public void UnusableSettingsAreRefused(string url, ProxyEnum proxy, string refusal) {
		using (Settings form = new Settings()) {
			form["webServiceUrl"] = url;
			form.Proxy = proxy;
			form.Save();
			Assert.False(form.IsDisposed);
			Assert.StartsWith(refusal, form["message"]);
		}
		// Nothing is written.
		Assert.Equal("<settings></settings>", File.ReadAllText(file));
	}
}
