using System.Globalization;

namespace Cryptography
{
    /// <summary>
    /// Strings of the library looked up by number. The string table these numbers index is not part of the
    /// library, so nothing is looked up: a string is its number written in digits, which keeps it unique where it
    /// serves as a name (DropDownButtonField.FieldName) and identifies it in exception messages.
    /// </summary>
    internal static class LocalizedStrings
    {
        internal static string GetString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
