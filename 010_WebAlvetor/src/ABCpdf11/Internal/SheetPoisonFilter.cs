/*
 * Supplies a fixed script to AppendStringFilter, to be added to a page's HTML. When run in the
 * browser, the script walks every style sheet and its rules. A sheet with no media list gets
 * 'all'. A sheet or @media rule that lists 'screen' is changed to 'all'. Otherwise, one that lists
 * 'print' is changed to 'none'. The effect is that screen styles apply in every medium and
 * print-only styles are turned off.
 */
using WebAlvetor.ABCpdf11.Internal.BinaryFilter;

namespace WebAlvetor.ABCpdf11.Internal {
	internal sealed class SheetPoisonFilter : AppendStringFilter {
		/// <summary>
		/// Reading cssRules can throw for some sheets; the empty catch skips that sheet's rules but
		/// keeps its media change. Nested rules with an empty media list get no default, because
		/// useDef is false for them.
		/// </summary>
		private const string _sheetPoison =
			"<script type='text/javascript'>\r\n"+
			"(function() {\r\n"+
			"  function has_medium(media, medium) {\r\n"+
			"    for(var i = 0; i < media.length; ++i) {\r\n"+
			"      if(media.item(i) == medium)\r\n"+
			"        return true;\r\n"+
			"    }\r\n"+
			"    return false;\r\n"+
			"  }\r\n"+
			"\r\n"+
			"  function rig(media, useDef) {\r\n"+
			"    if(media.length == 0) {\r\n"+
			"      if(useDef)\r\n"+
			"        media.appendMedium('all');\r\n"+
			"    } else if(has_medium(media, 'screen'))\r\n"+
			"      media.mediaText = 'all';\r\n"+
			"    else if(has_medium(media, 'print'))\r\n"+
			"      media.mediaText = 'none';\r\n"+
			"  }\r\n"+
			"\r\n"+
			"  for(var i = 0; i < document.styleSheets.length; ++i) {\r\n"+
			"    var sheet = document.styleSheets[i];\r\n"+
			"    rig(sheet.media, true);\r\n"+
			"    try {\r\n"+
			"      for(var j = 0; j < sheet.cssRules.length; ++j) {\r\n"+
			"        var media = sheet.cssRules[j]['media'];\r\n"+
			"        if(media)\r\n"+
			"          rig(media, false);\r\n"+
			"      }\r\n"+
			"    } catch(err) { }\r\n"+
			"  }\r\n"+
			"})();\r\n"+
			"</script>";

		public SheetPoisonFilter() :
			base(_sheetPoison) {
		}
	}
}
