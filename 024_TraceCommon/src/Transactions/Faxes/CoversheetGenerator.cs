/*
 * Builds a fax coversheet PDF with ABCpdf. CreateCoversheet reads a template form and fills its
 * fields from the forward message's coversheet. It then writes each team data element into the
 * field of the same name and draws any logo image. Finally it stamps and flattens the form and
 * saves it to a temp path. The helpers all work on the same Doc, passed by ref, in that order.
 * Failures in CreateCoversheet are logged and become a false result, while the field and logo
 * helpers ignore their own errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebAlvetor.ABCpdf12.Objects;
using WebAlvetor.ABCpdf12;
using Trace.Common.Queues.Messages;
using System.IO;
using System.Diagnostics;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.Faxes
{
    public static class CoversheetGenerator
    {
        private const string COVERSHEET_FIELD_FAXDATE = "FaxDate";
        private const string COVERSHEET_FIELD_FAXTO = "FaxTo";
        private const string COVERSHEET_FIELD_FAXTOLOCATION = "FaxToLocation";
        private const string COVERSHEET_FIELD_FAXNUMBER = "FaxNumber";
        private const string COVERSHEET_FIELD_FAXSUBJECT = "Subject";
        private const string COVERSHEET_FIELD_FAXFROM = "FaxFrom";
        private const string COVERSHEET_FIELD_FROMCOMPANY = "FromCompany";
        private const string COVERSHEET_FIELD_NUMPAGES = "NumPages";
        private const string COVERSHEET_FIELD_NOTES = "MessageText";

        /// <summary>
        /// Returns true only when a coversheet was asked for and a file exists at
        /// tempCoversheetPath after saving; numPages and faxNumber are written into the sheet as
        /// given.
        /// </summary>
        public static bool CreateCoversheet(FaxForwardMessage forwardMessage, int numPages, string faxNumber, string tempCoversheetPath, string templatePath, string logoFolder, string connectionString)
        {
            try
            {
                if (!forwardMessage.Coversheet.IsCoversheetSelected)
                    return false;

                // Deleting any earlier file first makes the final File.Exists check reflect this
                // run rather than a stale sheet at the same path.
                if (File.Exists(tempCoversheetPath))
                    File.Delete(tempCoversheetPath);
                
                List<CoversheetDataElement> dataElements = CoversheetDataElement.GetCoversheetDataElements(forwardMessage.SendingTeam, forwardMessage.SendingUser, connectionString);
            
                Doc doc = new Doc();
                doc.Read(templatePath);

                // User fields are set before the data elements, so a data element whose DEName
                // equals one of the field names above is written last.
                SetCoversheetUserData(ref doc, forwardMessage, faxNumber, numPages);
                SetCoversheetHeaderFooterData(ref doc, dataElements, logoFolder);

                // Stamp draws the field values into the page content and Flatten merges it, so the
                // saved file shows the values without live form fields.
                doc.Form.Stamp();
                doc.Flatten();

                doc.Save(tempCoversheetPath);

                doc.Clear();
                doc.Dispose();
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.WebServices, "CoversheetGenerator.CreateCoversheet", 
                    "Error creating coversheet", ex, TraceEventType.Error);
                return false;
            }

            return File.Exists(tempCoversheetPath);
        }

        private static void SetCoversheetUserData(ref Doc doc, FaxForwardMessage forwardMessage, string faxNumber, int numPages)
        {
            var currentdatetime = DateTime.Now;

            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FAXDATE, currentdatetime.ToString("MM/dd/yyyy"));
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FAXTO, forwardMessage.Coversheet.FaxDestination);
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FAXTOLOCATION, forwardMessage.Coversheet.ToLocation);
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FAXNUMBER, faxNumber);
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FAXSUBJECT, forwardMessage.Coversheet.Subject);
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FAXFROM, forwardMessage.Coversheet.FaxSender);
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_FROMCOMPANY, forwardMessage.Coversheet.Company);
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_NUMPAGES, numPages.ToString());
            PdfFormHelper.SetFormFieldValue(ref doc, COVERSHEET_FIELD_NOTES, forwardMessage.Coversheet.Notes);
        }

        /// <summary>
        /// A null or empty list leaves the template's header and footer fields untouched. A LOGO
        /// element (any case) is also drawn as an image, and every element, the logo one included,
        /// then gets its justification and value set on the field named by DEName. A null DEName
        /// throws here, which CreateCoversheet's catch logs before returning false.
        /// </summary>
        private static void SetCoversheetHeaderFooterData(ref Doc doc, List<CoversheetDataElement> dataelements, string logoFolder)
        {
            if (dataelements == null)
                return;

            if (!dataelements.Any())
                return;

            // Find the logo and set it separately.
            // The version of alvetor we are using has a bug on WebAlvetor.ABCpdf12.Document.FontList
            // which is how we set the custom font properties because it contains null fonts
            // so we will omit supporting the custom font for now
            foreach (var dataelement in dataelements)
            {
                if (dataelement.DEName.ToUpper() == "LOGO")
                {
                    // We need to grab the physical path in the local server because the logo value is just the filename
                    string logopath = Path.Combine(logoFolder, dataelement.DEValue);
                    // A file missing from logoFolder skips the image inside SetCoversheetLogo.
                    SetCoversheetLogo(ref doc, logopath, dataelement.DEJustification);
                }

                SetCoversheetFieldProperties(ref doc, dataelement);
                PdfFormHelper.SetFormFieldValue(ref doc, dataelement.DEName, dataelement.DEValue);
            }
        }

        /// <summary>
        /// Sets the PDF Q entry of the field: 0 left, 1 center, 2 right, with anything other than
        /// CENTER or RIGHT (any case) falling back to left. A missing field, a null DEJustification
        /// or any other error leaves the field unchanged, because the catch ignores it.
        /// </summary>
        private static void SetCoversheetFieldProperties(ref Doc doc, CoversheetDataElement dataelement)
        {
            try
            {
                Field formfield = PdfFormHelper.GetFormField(doc, dataelement.DEName);
                if (formfield == null)
                    return;

                switch (dataelement.DEJustification.ToUpper())
                {
                    case "CENTER":
                        doc.SetInfo(formfield.ID, "/Q:Num", "1");
                        break;

                    case "RIGHT":
                        doc.SetInfo(formfield.ID, "/Q:Num", "2");
                        break;

                    default:
                        doc.SetInfo(formfield.ID, "/Q:Num", "0");
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Draws the image at its own size, placed horizontally by GetLogoJustificationPosition,
        /// with its bottom set to the image height plus 20 under TopDown coordinates. Any error
        /// skips the logo, and the finally block frees the image either way.
        /// </summary>
        private static void SetCoversheetLogo(ref Doc doc, string logopath, string justification)
        {
            if (!File.Exists(logopath))
                return;

            XImage logo = null;
            try
            {
                logo = new XImage();
                logo.SetFile(logopath);

                doc.TopDown = true;
                doc.Rect.Bottom = logo.Height + 20;
                doc.Rect.Left = GetLogoJustificationPosition(doc.MediaBox.Width, logo.Width, justification);
                doc.Rect.Width = logo.Width;
                doc.Rect.Height = logo.Height;
                doc.AddImageObject(logo, true);

                logo.Clear();
            }
            catch { }
            finally
            {
                if (logo != null)
                {
                    logo.Clear();
                    logo.Dispose();
                }
            }
        }

        /// <summary>
        /// Left edge of the logo. CENTER centres it: a 612-wide page and a 200-wide image give 306
        /// - 100 = 206. RIGHT leaves a 30 margin: 612 - (200 + 30) = 382. Anything else gives 30. A
        /// null justification throws, which SetCoversheetLogo swallows.
        /// </summary>
        private static double GetLogoJustificationPosition(double docwidth, double imagewidth, string justification)
        {
            switch (justification.ToUpper())
            {
                case "CENTER":
                    return docwidth / 2 - imagewidth / 2;

                case "RIGHT":
                    return docwidth - (imagewidth + 30);

                default:
                    return 30;
            }        
        }
    }
}
