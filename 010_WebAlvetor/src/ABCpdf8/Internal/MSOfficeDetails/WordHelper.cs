/*
 * Turns Word form fields, reached through late-bound dispatch objects, into annotation records
 * that each carry a rectangle and a page number. AnnotationFromFormField picks a builder by field
 * type. Each builder reads the field's name and settings, then passes the field's range to
 * DetermineRangeRect and GetRangePageNumber. DetermineRangeRect and IsWithinNestedTable move the
 * application's shared Selection as they work, so the selection does not stay where the caller
 * left it. Unknown field types, and text inputs that already hold text, give null.
 */
using System;
using System.Collections.Generic;

using WebAlvetor.ABCpdf8.Objects;
using MSOfficeValues = WebAlvetor.ABCpdf8.Internal.MSOfficeDetails.MSOfficeValues;

namespace WebAlvetor.ABCpdf8.Internal.MSOfficeDetails
{
    internal sealed class WordHelper
    {
        /// <summary>
        /// The checked state is stored in the returned CheckBox before the box in the live document
        /// is cleared, so IsChecked is the only record of the original value.
        /// </summary>
        static AnnotationsWithPosition AnnotationFromFormFieldCheckBox(DispatcherObject field)
        {
            AnnotationsWithPosition annotationAndRect = new AnnotationsWithPosition();

            annotationAndRect.CheckBox = new CheckBox();
            annotationAndRect.CheckBox.Name = (string)field.GetProp("Name").Value;
            annotationAndRect.CheckBox.IsChecked = (bool)field.GetProp("CheckBox").GetProp("Value").Value;
            if (annotationAndRect.CheckBox.IsChecked)
            {
                field.GetProp("CheckBox").SetProp("Value", false);
            }
            DispatcherObject range = field.GetProp("Range");
            annotationAndRect.Rect = DetermineRangeRect(range);
            annotationAndRect.PageNumber = GetRangePageNumber(range);

            return annotationAndRect;
        }

        static AnnotationsWithPosition AnnotationFromFormFieldDropDown(DispatcherObject field)
        {
            AnnotationsWithPosition annotationAndRect = new AnnotationsWithPosition();
            annotationAndRect.DropDownList = new DropDownList();
            annotationAndRect.DropDownList.Name = (string)field.GetProp("Name").Value;

            string entryName;
            // Each list entry's name is used as both key and value of the pair, so entries with
            // the same name become duplicate pairs.
            foreach (DispatcherObject entry in field.GetProp("DropDown").GetProp("ListEntries").GetEnumerableCall())
            {
                entryName = (string)entry.GetProp("Name").Value;
                annotationAndRect.DropDownList.Entries.Add(new KeyValuePair<string, string>(entryName, entryName));
            }

            DispatcherObject range = field.GetProp("Range");
            annotationAndRect.DropDownList.FontSize = (float)range.GetProp("Font").GetProp("Size").Value;
            annotationAndRect.Rect = DetermineRangeRect(range);
            annotationAndRect.PageNumber = GetRangePageNumber(range);

            return annotationAndRect;
        }

        /// <summary>
        /// Returns true for an empty string because the loop never runs. For example, " \t" gives
        /// true and " a" gives false.
        /// </summary>
        static bool IsTextAllWhiteSpaceOrEmpty(string text)
        {
            foreach (char chr in text)
            {
                if (!Char.IsWhiteSpace(chr)) return false;
            }
            return true;
        }

        static AnnotationsWithPosition AnnotationFromFormFieldText(DispatcherObject field)
        {
            AnnotationsWithPosition annotationAndRect = new AnnotationsWithPosition();
            DispatcherObject range = field.GetProp("Range");
            string text = (string)range.GetProp("Text").Value;

            // Only blank inputs go on. A null text or an all-whitespace text builds a field with
            // an empty value, while text such as "Smith" returns null and no annotation.
            if (text != null && !IsTextAllWhiteSpaceOrEmpty(text)) return null;

            annotationAndRect.TextField = new TextField();
            annotationAndRect.TextField.Name = (string)field.GetProp("Name").Value;
            annotationAndRect.TextField.FontSize = (float)range.GetProp("Font").GetProp("Size").Value;
            annotationAndRect.TextField.Value = String.Empty;
            annotationAndRect.Rect = DetermineRangeRect(range);
            annotationAndRect.PageNumber = GetRangePageNumber(range);

            return annotationAndRect;
        }

        public static AnnotationsWithPosition AnnotationFromFormField(MSOfficeValues.WdFieldType type, DispatcherObject field)
        {
            if (type == MSOfficeValues.WdFieldType.wdFieldFormCheckBox) return AnnotationFromFormFieldCheckBox(field);
            if (type == MSOfficeValues.WdFieldType.wdFieldFormDropDown) return AnnotationFromFormFieldDropDown(field);
            if (type == MSOfficeValues.WdFieldType.wdFieldFormTextInput) return AnnotationFromFormFieldText(field);
            // Field types other than check box, drop-down and text input give null, so callers
            // must handle a missing annotation.
            return null;
        }

        public static float GetRangeLeft(DispatcherObject range)
        {
            return (float)range.GetProp("Information", MSOfficeValues.WdInformation.wdHorizontalPositionRelativeToPage).Value;
        }

        static float GetRangeTop(DispatcherObject range)
        {
            return (float)range.GetProp("Information", MSOfficeValues.WdInformation.wdVerticalPositionRelativeToPage).Value;
        }

        static bool IsWithinTable(DispatcherObject range)
        {
            return (bool)range.GetProp("Information", MSOfficeValues.WdInformation.wdWithInTable).Value;
        }

        /// <summary>
        /// Returns false at once when the range touches no table or is not in one. Otherwise it
        /// selects the first table, collapses the selection to its end and asks whether that point
        /// still lies in a table.
        /// </summary>
        static bool IsWithinNestedTable(DispatcherObject range)
        {
            DispatcherObject table = range.GetProp("Tables");
            if (table.Count == 0) return false;
            if (!IsWithinTable(range)) return false;

            table.GetItemCall(1).Call("Select");
            DispatcherObject wordApplication = range.GetProp("Application");
            wordApplication.GetProp("Selection").Call("Collapse", MSOfficeValues.WdCollapseDirection.wdCollapseEnd);
            return IsWithinTable(wordApplication.GetProp("Selection").GetProp("Range"));
        }

        public static int GetRangePageNumber(DispatcherObject range)
        {
            return (int)range.GetProp("Information", MSOfficeValues.WdInformation.wdActiveEndPageNumber).Value;
        }

        /// <summary>
        /// Adds the paragraph's line spacing to its space after, so 12 and 6 give 18.
        /// </summary>
        public static float GetLastLineHeightOfParagraph(DispatcherObject range)
        {
            DispatcherObject paragraph = range.GetProp("ParagraphFormat");
            return (float)paragraph.GetProp("LineSpacing").Value + (float)paragraph.GetProp("SpaceAfter").Value;
        }

        /// <summary>
        /// Height is estimated from the font size alone, so a 10 point font gives 12.3. Width comes
        /// from selecting the range, moving the selection to its end and reading that point's
        /// horizontal position.
        /// </summary>
        public static Rect DetermineRangeRect(DispatcherObject range)
        {
            float left = GetRangeLeft(range);
            float top = GetRangeTop(range);
            float height = (float)range.GetProp("Font").GetProp("Size").Value * 1.23f;

            DispatcherObject document = range.GetProp("Document");
            DispatcherObject wordApplication = document.GetProp("Application");
            DispatcherObject pageSetup = document.GetProp("PageSetup");
            float pageHeight = (float)pageSetup.GetProp("PageHeight").Value;

            range.Call("Select");
            wordApplication.GetProp("Selection").Call("EndOf", MSOfficeValues.WdUnits.wdCharacter, MSOfficeValues.WdMovementType.wdMove);
            float endLeft = GetRangeLeft(wordApplication.GetProp("Selection"));

            // When the range wraps, the width is taken to the page's right text edge instead. For
            // example, a page width of 612 and a right margin of 72 give an endLeft of 540, and a
            // start at 100 then gives a width of 440.
            if (endLeft < left) // indicates end has wrapped page
            {
                float pageWidth = (float)pageSetup.GetProp("PageWidth").Value;
                float rightMargin = (float)pageSetup.GetProp("RightMargin").Value;
                endLeft = pageWidth - rightMargin;

                // The start already lies beyond the right text edge, so no width can be found and
                // the caller receives null.
                if (endLeft < left) // if problem persists... unable to determine end
                {
                    return null;
                }
            }

            float width = endLeft - left;
            return new Rect(left, top, width, height);
        }
    }
}
