/*
 * Reads the first bytes of a buffer as text in the system default encoding. From that text it
 * guesses whether the buffer is HTML and locates its head tag. It also supplies a script that
 * retargets style sheets. Offsets from FindHeadTag are character indexes in the decoded text, so a
 * caller can splice content such as SheetPoison right after the tag.
 */
#region Using directives

using System;
using System.Text;
using System.Text.RegularExpressions;
#endregion
#region NoStrip

namespace WebAlvetor.ABCpdf8.Internal
{
	class HtmlMassage
	{
		#region Internal classes
        /// <summary>
        /// Start is the index of '&lt;' and End is the index just past '&gt;' of the head tag; both
        /// are 0 when no tag is found.
        /// </summary>
        public struct FindHeadTagResult
        {
            public int Start;
            public int End;
            public FindHeadTagResult(int Start, int End)
            {
                this.Start = Start;
                this.End = End;
            }
        }
        #endregion

        #region Static Fields
        /// <summary>
        /// Runs once in the page. Sheets with no media get 'all', sheets listing screen become
        /// 'all', and otherwise sheets listing print become 'none'. As a result, screen styles
        /// apply everywhere and print-only styles are turned off.
        /// </summary>
        private const string _sheetPoison =
            "<script type='text/javascript'>" +
            "(function(){" +
            "	function has_medium(sheet, medium)" +
            "	{" +
            "		for(var i = 0; i < sheet.media.length; i++)" +
            "		{" +
            "			if(sheet.media.item(i) == medium)" +
            "				return true;" +
            "		}" +
            "		return false;" +
            "	}" +
            "	function rig(sheet)" +
            "	{" +
            "		if(sheet.media.length == 0)" +
            "			sheet.media.appendMedium('all');" +
            "		else if(has_medium(sheet, 'screen'))" +
            "			sheet.media.mediaText = 'all';" +
            "		else if(has_medium(sheet, 'print'))" +
            "			sheet.media.mediaText = 'none'" +
            "	}" +
            "	for(var i = 0; i < document.styleSheets.length; i++)" +
            "		rig(document.styleSheets[i]);" +
            "})();" +
            "</script>";

        /// <summary>
        /// Groups 1 and 2 capture '&lt;' and '&gt;' so their indexes bound the whole tag;
        /// '[^&lt;&gt;]*' keeps the match inside one tag but also accepts '&lt;header&gt;' or
        /// '&lt;head id=x&gt;'.
        /// </summary>
        private static Regex _headTagRegex = new Regex("(<)head[^<>]*(>)", RegexOptions.IgnoreCase);
        #endregion

        #region Static Methods
        public static bool GuessIsHtml(byte[] bytes)
        {
            if (bytes.Length == 0) return false;
            // Only a prefix of at most 1024 bytes is decoded, so an '<html' that appears later is
            // missed; the search ignores case.
            string s = System.Text.Encoding.Default.GetString(bytes, 0, Math.Min(1024, bytes.Length - 1));
            if (s.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase) == -1) return false;
            return true;
        }
        public static FindHeadTagResult FindHeadTag(byte[] bytes)
        {
            // For '<html><head>', the tag starts at 6 and its '>' is at 11, so the result is (6,
            // 12).
            Match m = _headTagRegex.Match(System.Text.Encoding.Default.GetString(bytes, 0, Math.Min(bytes.Length, 1024)));
            if (!m.Success) return new FindHeadTagResult(0, 0);
            return new FindHeadTagResult(m.Groups[1].Index, m.Groups[2].Index + 1);
        }

        #endregion

        #region Static Properties
        public static string SheetPoison
        {
            get { return _sheetPoison; }
        }
        #endregion
    }
}
#endregion
