using System;
using System.Globalization;

namespace eDocument.Api.Core.Handlers.Resources
{
    public class ResourceHandler
    {
        /// <summary>
        /// The one name a culture is stored and compared under: the specific culture, upper case ("nb" and "nb-no"
        /// become "NB-NO"; "no" means Bokmål). A name that is no culture is only upper-cased; none gives "".
        /// </summary>
        public static string NormalizeCulture(string culture)
        {
            if (string.IsNullOrWhiteSpace(culture)) return string.Empty;
            string name = culture.Trim().Replace('_', '-');
            if (string.Equals(name, "no", StringComparison.OrdinalIgnoreCase)) name = "nb";
            try
            {
                CultureInfo info = CultureInfo.GetCultureInfo(name);
                if (info.IsNeutralCulture) info = CultureInfo.CreateSpecificCulture(info.Name);
                if (!string.IsNullOrEmpty(info.Name)) name = info.Name;
            }
            catch (CultureNotFoundException)
            {
            }
            return name.ToUpperInvariant();
        }
    }
}
