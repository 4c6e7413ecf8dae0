/*
 * Implements the SVG switch element. It parses its children like a group. When rendered, it draws
 * only the first child whose requiredFeatures, requiredExtensions and systemLanguage checks all
 * pass, inside its own saved state and transform.
 */
using System;
using System.Globalization;
using WebAlvetor.ABCpdf6.SVG.Paths;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal class Switch : Container
    {
        /// <summary>
        /// Feature strings reported as supported. Each requiredFeatures entry must equal one of
        /// them exactly.
        /// </summary>
        protected static string[] mAvailableFeatures =
			{
				"http://www.w3.org/Graphics/SVG/feature/1.2/#SVG",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#SVG-static",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#CoreAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Structure",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#ConditionalProcessing",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#ConditionalProcessingAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Image",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Shape",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Text",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#PaintAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#OpacityAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#GraphicsAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Gradient",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#SolidColor",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#XlinkAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#ExternalResourcesRequiredAttribute",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Font",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Hyperlinking",
				"http://www.w3.org/Graphics/SVG/feature/1.2/#Extensibility"
			};
        /// <summary>
        /// This array is empty, so any element that has requiredExtensions, even an empty one,
        /// fails the check. Splitting always yields at least one entry, and none can be found.
        /// </summary>
        protected static string[] mAvailableExtensions = { };

        public Switch(object parent)
            : base(parent)
        {
            Read();
        }

        public override void Read()
        {
            // ReadLevel pushes this element's attributes so that children parsed by ParseContent
            // can inherit them through GetAttribute. ReleaseLevel removes them once the children
            // are read.
            mDoc.Attributes.ReadLevel(mReader);
            base.Read();
            mDoc.ParseContent("switch", this, mElements);
            mDoc.Attributes.ReleaseLevel();
        }

        /// <summary>
        /// Lists are split on commas only and compared without trimming or case folding. An entry
        /// with a leading space therefore matches nothing.
        /// </summary>
        protected bool CheckCondition(SVGElement elem)
        {
            if (elem.RequiredFeatures != null)
            {
                string[] features = elem.RequiredFeatures.Split(",".ToCharArray());
                for (int i = 0; i < features.Length; i++)
                {
                    if (Array.IndexOf<string>(mAvailableFeatures, features[i]) == -1)
                    {
                        return false;
                    }
                }
            }
            if (elem.RequiredExtensions != null)
            {
                string[] extensions = elem.RequiredExtensions.Split(",".ToCharArray());
                for (int i = 0; i < extensions.Length; i++)
                {
                    if (extensions.Length > 0 && Array.IndexOf<string>(mAvailableExtensions, extensions[i]) == -1)
                    {
                        return false;
                    }
                }
            }
            if (elem.SystemLanguage != null)
            {
                string[] syslang = elem.SystemLanguage.Split(",".ToCharArray()); ;
                bool b = false;
                // The current culture's two-letter code, such as "en", must appear as a whole
                // entry. An entry like "en-US" does not match it.
                string currentLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                for (int i = 0; i < syslang.Length; i++)
                {
                    if (Array.IndexOf<string>(syslang, currentLanguage) >= 0)
                    {
                        b = true;
                        break;
                    }
                }
                if (!b)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Children are tried in document order, and the loop stops after the first one it draws.
        /// If no child passes, only the save, transform and restore are written.
        /// </summary>
        public override void ToPDF(PDFContent content, SVGParams p)
        {
            content.SaveState();
            if (mMatrix != null)
                content.Transform(mMatrix);
            for (int i = 0; i < mElements.Count; i++)
            {
                SVGElement s = mElements[i] as SVGElement;
                if (CheckCondition(s))
                {
                    s.ToPDF(content, p);
                    break;
                }
            }
            content.RestoreState();
        }

    }
}
