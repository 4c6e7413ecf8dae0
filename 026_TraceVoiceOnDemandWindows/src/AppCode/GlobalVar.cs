/*
 * Process-wide singleton that holds private fonts, app settings, the client API bridge, the
 * logged-in user's profile and cached indexing fields. The private constructor runs once when
 * Instance is initialised. It loads five font files from the executable's folder and builds
 * ApiBridge if a local web service URL is configured. After login, SetTraceUser must run before
 * any member that reads UserProfile, such as CurrentTraceUser or CanDeleteRecordings, otherwise
 * those members throw NullReferenceException. CacheIndexingFields must also run before
 * IsStandardFieldDisplayed is read. GetFont maps the string constants to new Font objects drawn
 * from the private collection.
 */
using Trace.Common.Clients;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.Core.Flags.DataAccess;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using System.Configuration;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System;
using User = LandaRen.TraceVoice.Lib.User;

namespace Trace.VoiceOnDemand.Windows.AppCode
{
	public sealed class GlobalVar
    {
        /// <summary>
        /// Keys accepted by GetFont. Each one maps to a family name and a style.
        /// </summary>
        public const string OPENSANS = "opensans";
        public const string OPENSANS_BOLD = "opensans_bold";
        public const string OPENSANS_ITALIC = "opensans_italic";
        public const string OPENSANS_BOLD_ITALIC = "opensans_bolditalic";
        public const string FONTAWESOME = "fontawesome";

        public const string URL_INTEGRATION_FILENAME = "patientloadfile.txt";

        /// <summary>
        /// True only when the constructor built ClientApiBridge. It is readonly, so SetTraceUser
        /// rebuilds the bridge on every call when it is false.
        /// </summary>
        private readonly bool isLocalUrlLoaded;
        private readonly PrivateFontCollection privateFonts = new PrivateFontCollection();

        public ApiBridge ClientApiBridge { get; private set; }
        public AppSettings AppSettings = new AppSettings();
		 
        /// <summary>
        /// AddFontFile throws for a missing font file, which makes initialising Instance fail.
        /// </summary>
        private GlobalVar() {
	        InitCustomFontLabel();
	        if (!string.IsNullOrEmpty(AppSettings.LocalWebServiceUrl))
	        {
				//service path is the authority of the Local Web Service URL plus /ClientServices.
		        isLocalUrlLoaded = true;
		        // GetLeftPart(Authority) keeps only scheme, host and port and drops the path and
		        // query, so any path in the configured URL is replaced by /ClientServices.
		        var url = new Uri(AppSettings.LocalWebServiceUrl);
		        var serviceAdminPath = url.GetLeftPart(UriPartial.Authority) + "/ClientServices";
		        ClientApiBridge = new ApiBridge(serviceAdminPath, apiProxySettings: null, serviceGuid:"00000000-0000-0000-0000-000000000000");
	        }
        }

        /// <summary>
        /// Null until SetTraceUser assigns it.
        /// </summary>
        private TraceUser UserProfile { get; set; }
        public StandardFields IndexingStandardFields { get; private set; }
        public CustomFields IndexingCustomFields { get; private set; }

        public User CurrentTraceUser => UserProfile.CurrentUser;
        public Server CurrentTraceServer => UserProfile.CurrentServer;
        public bool IsPatientSearchEnforceMinimumFields => UserProfile.PatientSearchEnforceMinimumFields;
        /// <summary>
        /// Throws NullReferenceException until CacheIndexingFields has set IndexingStandardFields.
        /// </summary>
        public bool IsStandardFieldDisplayed => IndexingStandardFields.IsStandardFieldDisplayMode;

        /// <summary>
        /// Read from the application config on every access. It returns null if the key is absent.
        /// </summary>
        public string UsbMicrophoneName => ConfigurationManager.AppSettings["USBMicrophoneDeviceName"];
        public bool IsUsingInternalMicrophone { get; set; }

        public bool CanDeleteRecordings
        {
            get
            {
                // With no flag rows at all, deletion is allowed.
                if (UserProfile.UserAndTeamFlags == null)
                    return true;

                // Only the first row with this flag name counts. If no row matches, canDelete
                // stays true.
                var flagRow = UserProfile.UserAndTeamFlags.FirstOrDefault(row => row.FlagName == "TV-CanDeleteRecordings");
                var canDelete = true;
                if (flagRow != null)
                    canDelete = Change.ToBool(flagRow.Value_1);

                return canDelete;
            }
        }

        /// <summary>
        /// Unlike CanDeleteRecordings, this defaults to false: null flags or no matching row give
        /// false. Any one matching row whose value converts to true enables it.
        /// </summary>
        public bool IsCustomUrlIntegrationEnabled => UserProfile.UserAndTeamFlags != null && UserProfile.UserAndTeamFlags.Any(row =>
	        row.FlagName == "TV-CustomUrlIntegrationOn" && Change.ToBool(row.Value_1, false));

        private void InitCustomFontLabel()
        {
            // Appending "" turns a null directory into an empty string, so Path.Combine still gets
            // a usable argument.
            var startupDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "";
            var fullpath = Path.Combine(startupDirectory, "OpenSans-Regular.ttf");
            privateFonts.AddFontFile(fullpath);

            fullpath = Path.Combine(startupDirectory, "OpenSans-Bold.ttf");
            privateFonts.AddFontFile(fullpath);

            fullpath = Path.Combine(startupDirectory, "OpenSans-Italic.ttf");
            privateFonts.AddFontFile(fullpath);

            fullpath = Path.Combine(startupDirectory, "OpenSans-BoldItalic.ttf");
            privateFonts.AddFontFile(fullpath);

            fullpath = Path.Combine(startupDirectory, "fontawesome-webfont.ttf");
            privateFonts.AddFontFile(fullpath);
        }

        /// <summary>
        /// Each call creates a new Font that the caller owns. Unknown names return null rather than
        /// throwing.
        /// </summary>
        public Font GetFont(string name, float size)
        {
            switch (name)
            {
                case OPENSANS:
                    return new Font(GetFontFamily("Open Sans"), size);
                case OPENSANS_BOLD:
                    return new Font(GetFontFamily("Open Sans"), size, FontStyle.Bold);
                case OPENSANS_ITALIC:
                    return new Font(GetFontFamily("Open Sans"), size, FontStyle.Italic);
                case OPENSANS_BOLD_ITALIC:
                    return new Font(GetFontFamily("Open Sans"), size,
                        FontStyle.Bold | FontStyle.Italic);
                case FONTAWESOME:
                    return new Font(GetFontFamily("FontAwesome"), size);
            }

            return null;
        }

        /// <summary>
        /// The family of the loaded font files. Where the graphics library cannot measure a
        /// private family (libgdiplus), the installed family of the same name is taken.
        /// </summary>
        private FontFamily GetFontFamily(string name)
        {
            // First throws InvalidOperationException if none of the loaded files supplied a family
            // with exactly this name.
            var family = privateFonts.Families.First(e => e.Name == name);
            try
            {
                // The return value is ignored. The call exists only to provoke the
                // ArgumentException.
                family.GetEmHeight(FontStyle.Regular);
                return family;
            }
            catch (ArgumentException)
            {
                // If the name is not installed either, this constructor throws ArgumentException
                // out of GetFont.
                return new FontFamily(name);
            }
        }

        /// <summary>
        /// Requires SetTraceUser first. Standard fields are replaced synchronously before the
        /// await, so if the custom-field call fails, the new standard fields remain alongside the
        /// old custom ones.
        /// </summary>
        public async Task CacheIndexingFields() {
				IndexingStandardFields = VoiceApi.Instance.GetStandardFields(UserProfile.CurrentUser.HomeTeam);
				IndexingCustomFields = await VoiceApi.Instance.GetCustomFieldsAsync(UserProfile.CurrentUser.UserID);
	    }

		/// <summary>
		/// The Uri constructor below throws if LocalWebServiceUrl is still null or empty at login
		/// time.
		/// </summary>
		public void SetTraceUser(LoginResponse loginResponse, Server currentServer)
        {
            if (!isLocalUrlLoaded) {
				 //service path is the authority of the Local Web Service URL plus /ClientServices.
                var url = new Uri(AppSettings.LocalWebServiceUrl);
                var serviceAdminPath = url.GetLeftPart(UriPartial.Authority) + "/ClientServices";
                ClientApiBridge = new ApiBridge(serviceAdminPath, apiProxySettings: null, serviceGuid: "00000000-0000-0000-0000-000000000000");
            }
            
            // Only the ID, home team and full name are carried over from the login response.
            var user = new User
            {
                UserID = loginResponse.UserID,
                HomeTeam = loginResponse.UserHomeTeam,
                FullName = loginResponse.UserFullName
            };

            UserProfile = new TraceUser
            {
                CurrentUser = user,
                UserAndTeamFlags = loginResponse.UserAndTeamFlags,
                PatientSearchEnforceMinimumFields = loginResponse.PatientSearchEnforceMinimumFields,
                CurrentServer = currentServer
            };

            // Must follow the UserProfile assignment, because LoadServerSettings reads that
            // profile.
            InitializeUserSettingsFile();
        }

        private void InitializeUserSettingsFile()
        {
            //Copy disclaimer file.

            var sourceClientDisclaimer = new FileInfo(Path.Combine(
                 Application.StartupPath, "disclaimer.wav"));
            // TraceDirectories.DisclaimerDirectory is the per-user target. The source comes from
            // the application's startup folder.
            var clientDisclaimer = new FileInfo(Path.Combine(
                TraceDirectories.DisclaimerDirectory.FullName, "disclaimer.wav"));

            // Copies only when missing, so an existing disclaimer is never overwritten. CopyTo
            // throws if the source file is absent.
            if (!clientDisclaimer.Exists)
                sourceClientDisclaimer.CopyTo(clientDisclaimer.FullName);

            //Check and initialize settings file

            AppSettings.CheckInitializeSettingsFile();
            // Runs after CheckInitializeSettingsFile, which comes first in this method, and
            // receives the freshly built profile.
            AppSettings.LoadServerSettings(UserProfile);
        }

		/// <summary>
		/// Created once by the static initializer. The getter has no setter, so every caller shares
		/// this single instance.
		/// </summary>
		public static GlobalVar Instance { get; } = new GlobalVar();
    }
}
