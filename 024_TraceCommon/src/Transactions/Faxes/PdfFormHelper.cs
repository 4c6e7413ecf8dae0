using WebAlvetor.ABCpdf12;
using WebAlvetor.ABCpdf12.Objects;

namespace Trace.Common.Transactions.Faxes
{
    /// <summary>
    /// Reads and fills the fields of a PDF form, such as a fax cover sheet template.
    /// </summary>
    public static class PdfFormHelper
    {
        /// <summary>
        /// The field of that full name, or null when the form has none.
        /// </summary>
        public static Field GetFormField(Doc doc, string fieldName)
        {
            return string.IsNullOrEmpty(fieldName) ? null : doc.Form[fieldName];
        }

        /// <summary>
        /// Sets the field's value; a name the form does not hold is skipped, so a template may
        /// leave out fields it does not show.
        /// </summary>
        public static void SetFormFieldValue(ref Doc doc, string fieldName, string value)
        {
            var field = GetFormField(doc, fieldName);
            if (field != null)
            {
                field.Value = value ?? string.Empty;
            }
        }
    }
}
