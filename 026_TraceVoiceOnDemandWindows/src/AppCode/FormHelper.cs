/*
 * Extension and static helpers that style WinForms controls, toggle their state and show user
 * messages. Fonts come from GlobalVar.Instance.GetFont, so the first font call also triggers
 * GlobalVar's one-time setup, which loads the font files. Notifications use a new tray icon for
 * each call, and that icon removes itself when its balloon ends. Dialogs are built as
 * TaskDialogPage objects from KPreisser.UI and shown as they are created.
 */
using System.Drawing;
using System.Windows.Forms;
using KPreisser.UI;
using LandaRen.TraceVoice.Lib;

namespace Trace.VoiceOnDemand.Windows.AppCode
{
    public static class FormHelper
    {
        public static void SetFont(this Control control, string name, float size)
        {
            // GetFont returns null for any name other than the five GlobalVar font constants, so
            // an unrecognised name assigns null here.
            control.Font = GlobalVar.Instance.GetFont(name, size);
        }

        public static void SetColors(this Control control, Color backColor, Color? foreColor = null)
        {
            control.BackColor = backColor;
            // When foreColor is omitted, the current ForeColor is assigned back to itself, leaving
            // it unchanged.
            control.ForeColor = foreColor ?? control.ForeColor;
        }

        /// <summary>
        /// The disabled list is applied second, so a button that appears in both arrays ends up
        /// disabled. Neither array may be null.
        /// </summary>
        public static void SetEnabled(Button[] buttonsEnabled, Button[] buttonsDisabled)
        {
            foreach (var button in buttonsEnabled)
                button.Enabled = true;

            foreach (var button in buttonsDisabled)
                button.Enabled = false;
        }

        public static void SetMenuItemChecked(ToolStripMenuItem[] uncheckedMenuItems, ToolStripMenuItem checkedMenuItem)
        {
            // A null or empty list is skipped. The checked item is set afterwards, so it ends up
            // checked even if it is also in the unchecked list.
            if (uncheckedMenuItems != null && uncheckedMenuItems.Length > 0)
                foreach (var menuItem in uncheckedMenuItems)
                    menuItem.Checked = false;

            if (checkedMenuItem != null)
                checkedMenuItem.Checked = true;
        }

        /// <summary>
        /// durationMs is passed straight to ShowBalloonTip. The method returns without waiting for
        /// the balloon.
        /// </summary>
        public static void ShowNotification(Icon formIcon, ToolTipIcon icon, string notificationText, int durationMs)
        {
            //Display a notification balloon
            var ni = new NotifyIcon
            {
                Visible = true,
                Icon = formIcon,
                BalloonTipIcon = icon,
                BalloonTipText = notificationText
            };

            // Each call creates its own tray icon. Hiding and disposing it when the balloon closes
            // or is clicked keeps icons from piling up in the tray.
            System.EventHandler hideIcon = (sender, e) => {
                // The sender is the NotifyIcon this handler was attached to, so the lambda
                // captures no outside state.
                var thisIcon = (NotifyIcon)sender;
                thisIcon.Visible = false;
                thisIcon.Dispose();
            };
            ni.BalloonTipClosed += hideIcon;
            ni.BalloonTipClicked += hideIcon;

            ni.ShowBalloonTip(durationMs);
        }

        public static void SetButtonGlyphStyle(this Button button, int size, string glyph)
        {
            // The int size is widened to float for GetFont. The glyph string is drawn using the
            // FontAwesome family.
            button.Font = GlobalVar.Instance.GetFont(GlobalVar.FONTAWESOME, size);
            button.Text = glyph;
            button.ForeColor = TraceColors.MedicalBlueDarkest;
            button.BackColor = Color.White;            
        }

        public static void SetLinkStyle(this LinkLabel button, float fontSize, Color activeColor, Color disabledColor, Color activeLinkColor)
        {
            // Uses the regular weight by passing isBold as false to the full overload.
            SetLinkStyle(button, fontSize, false, activeColor, disabledColor, activeLinkColor);
        }

        public static void SetLinkStyle(this LinkLabel button, float fontSize, bool isBold, Color activeColor,
            Color disabledColor, Color activeLinkColor)
        {
            // isBold only chooses between the regular and bold Open Sans keys. Italic keys are
            // never used here.
            button.Font = GlobalVar.Instance.GetFont(isBold ? GlobalVar.OPENSANS_BOLD : GlobalVar.OPENSANS, fontSize);
            button.LinkColor = activeColor;
            button.ActiveLinkColor = activeLinkColor;
            button.DisabledLinkColor = disabledColor;
        }

        public static void DisplayErrorMessageDialog(string instruction, string text, string extendedMessage)
        {
            // The extended message stays hidden behind a collapsed "See Error" expander, while the
            // instruction and text are always visible.
            var page = new TaskDialogPage
            {
                Instruction = instruction,
                Text = text,
                Icon = TaskDialogStandardIcon.Error,
                Expander =
                {
                    Text = extendedMessage,
                    CollapsedButtonText = "See Error",
                    Expanded = false
                }
            };

            new TaskDialog(page).Show();
        }

        public static void DisplayMessageDialog(TaskDialogStandardIcon icon, string instruction, string text)
        {
            var page = new TaskDialogPage
            {
                Instruction = instruction,
                Text = text,
                Icon = icon
            };

            new TaskDialog(page).Show();
        }

        /// <summary>
        /// Every control gets the same value. A null array throws.
        /// </summary>
        public static void SetVisibility(Control[] controls, bool visible)
        {
            foreach (var control in controls)
                control.Visible = visible;
        }
    }
}
