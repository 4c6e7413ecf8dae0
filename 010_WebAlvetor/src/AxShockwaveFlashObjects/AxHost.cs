/*
 * Declares internal handler delegates for four Flash control events, following the
 * sender-plus-event-object pattern used by Windows Forms events.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Design;
namespace AxShockwaveFlashObjects {
    #region delegates
    /// <summary>
    /// Each handler gets the raising object as sender and a matching event object as e.
    /// </summary>
    internal delegate void _IShockwaveFlashEvents_FlashCallEventHandler(object sender, _IShockwaveFlashEvents_FlashCallEvent e);
    internal delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);
    internal delegate void _IShockwaveFlashEvents_OnProgressEventHandler(object sender, _IShockwaveFlashEvents_OnProgressEvent e);
    internal delegate void _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e);
    #endregion
}
