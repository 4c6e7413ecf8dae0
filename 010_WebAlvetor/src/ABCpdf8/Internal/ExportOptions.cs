/*
 * Plain settings bag for an export: optimization target, bookmarks, ISO 19005-1 output, a sheet
 * number and form fields.
 */
namespace WebAlvetor.ABCpdf8.Internal
{
	internal class ExportOptions
	{
        public WebAlvetor.ABCpdf8.Internal.MSOfficeDetails.MSOfficeValues.OptimizeFor OptimizeFor;
        public bool CreateBookmarks;
        public bool MakeIso19005_1;
        public int SheetNumber;
        public bool AddForms;
	}
}
