/*
 * Declares internal delegates for Flash progress and ready-state events, each passing a single
 * integer.
 */
using System.Drawing.Design;
using System.Windows.Forms;
namespace ShockwaveFlashObjects {
	#region delegates
	internal delegate void _IShockwaveFlashEvents_OnProgressEventHandler(int percentDone);
	internal delegate void _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(int newState);
	#endregion
}
