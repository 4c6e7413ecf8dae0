using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Text drawing, text measuring, redraw and message sending used by the fields, packs and cells. The work is
    /// done through Windows Forms (TextRenderer, Control), so it runs wherever Windows Forms runs.
    /// </summary>
    internal static class Win32Calls
    {
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;

        public const int DT_CENTER = 0x0001;
        public const int DT_RIGHT = 0x0002;
        public const int DT_VCENTER = 0x0004;
        public const int DT_SINGLELINE = 0x0020;
        private const int DT_NOPREFIX = 0x0800;
        public const int DT_RTLREADING = 0x20000;
        public const int RDW_UPDATENOW = 0x0100;

        private static readonly MethodInfo s_wndProc = typeof(Control).GetMethod("WndProc",
            BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Message).MakeByRefType() }, null);

        /// <summary>Packs two 16-bit values the way a mouse message carries its coordinates.</summary>
        public static int MakeLong(int low, int high)
        {
            return (high << 16) | (low & 0xffff);
        }

        /// <summary>Delivers a message to the window procedure of the control owning the handle.</summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;

            object[] args = new object[] { Message.Create(hWnd, msg, wParam, lParam) };
            s_wndProc.Invoke(control, args);
            return ((Message)args[0]).Result;
        }

        /// <summary>Invalidates the control owning the handle and, with RDW_UPDATENOW, repaints it at once.</summary>
        public static int RedrawWindow(IntPtr hWnd, IntPtr rectUpdate, IntPtr regionUpdate, int flags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;

            control.Invalidate();
            if ((flags & RDW_UPDATENOW) != 0)
                control.Update();
            return 1;
        }

        /// <summary>Draws a single line of text in a rectangle with DrawText format flags; returns the text height.</summary>
        public static int DrawText(Graphics graphics, string text, ref Rectangle rect, Font font, Color color, int format)
        {
            TextFormatFlags flags = TextFormatFlags.NoPadding;
            if ((format & DT_CENTER) != 0)
                flags |= TextFormatFlags.HorizontalCenter;
            else if ((format & DT_RIGHT) != 0)
                flags |= TextFormatFlags.Right;
            if ((format & DT_VCENTER) != 0)
                flags |= TextFormatFlags.VerticalCenter;
            if ((format & DT_SINGLELINE) != 0)
                flags |= TextFormatFlags.SingleLine;
            if ((format & DT_NOPREFIX) != 0)
                flags |= TextFormatFlags.NoPrefix;
            if ((format & DT_RTLREADING) != 0)
                flags |= TextFormatFlags.RightToLeft;

            TextRenderer.DrawText(graphics, text, font, rect, color, flags);
            return TextRenderer.MeasureText(graphics, text, font, rect.Size, flags).Height;
        }

        /// <summary>Measures a single line of text; the whole text always fits.</summary>
        public static Size GetTextExtentExt(Graphics graphics, string text, Font font, out int fit, out int fitAdvance)
        {
            Size size = TextRenderer.MeasureText(graphics, text ?? "", font, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            fit = text == null ? 0 : text.Length;
            fitAdvance = size.Width;
            return size;
        }
    }
}
