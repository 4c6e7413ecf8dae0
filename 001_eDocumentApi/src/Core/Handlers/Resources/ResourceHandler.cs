using System;
using System.Globalization;
using System.Linq;
using eDocument.Model;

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

        /// <summary>The ids of the stored cultures that are the culture (compared as <see cref="NormalizeCulture"/> names them).</summary>
        public static Guid[] CultureIds(EdocContext db, string culture)
        {
            string normalized = NormalizeCulture(culture);
            return db.ResourceCulture.AsNoTracking().ToList().Where(c => NormalizeCulture(c.Value) == normalized).Select(c => c.Id).ToArray();
        }
    }
}
