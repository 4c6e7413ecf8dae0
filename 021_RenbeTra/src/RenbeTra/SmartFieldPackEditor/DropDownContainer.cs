using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Borderless window that shows the drop-down content of a DropDownButtonField just below its editor. It asks
    /// to be closed (MustBeClosed) when it is deactivated by a click elsewhere than on the button.
    /// </summary>
    [ToolboxItem(false)]
    public class DropDownContainer : Form
    {
        public delegate void MustBeClosedEventHandler(object sender, MustBeClosedEventArgs e);

        private readonly DropDownButtonField m_ownerField;
        private IDropDownContent m_content;

        /// <summary>Occurs when the content or the container asks for the drop-down to close.</summary>
        public event MustBeClosedEventHandler MustBeClosed;

        public DropDownContainer(DropDownButtonField ownerField)
        {
            m_ownerField = ownerField;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Padding = new Padding(1);
            BackColor = SystemColors.WindowFrame;
        }

        public IDropDownContent DropDownContent
        {
            get { return m_content; }
        }

        /// <summary>The content as a control.</summary>
        public Control ContentControl
        {
            get { return m_content as Control; }
        }

        /// <summary>Hosts a content (sized to it), or removes the current one when null.</summary>
        public void SetContent(IDropDownContent content)
        {
            Control previous = ContentControl;
            if (previous != null)
            {
                Controls.Remove(previous);
                // The content may be handling its own mouse event that closed the drop-down.
                if (IsHandleCreated)
                    BeginInvoke(new MethodInvoker(previous.Dispose));
                else
                    previous.Dispose();
            }

            m_content = content;
            Control control = ContentControl;
            if (control != null)
            {
                ClientSize = new Size(control.Width + Padding.Horizontal, control.Height + Padding.Vertical);
                Controls.Add(control);
                content.DropDownContainer = this;
            }
        }

        /// <summary>Raises MustBeClosed; validateValue tells whether the pack takes the value of the content.</summary>
        public void FireMustBeClosedEvent(bool validateValue)
        {
            if (MustBeClosed != null)
                MustBeClosed(this, new MustBeClosedEventArgs(validateValue));
        }

        protected override void SetVisibleCore(bool value)
        {
            if (value)
                PlaceBelowEditor();
            base.SetVisibleCore(value);
            if (value && ContentControl != null)
                ContentControl.Focus();
        }

        /// <summary>Places the window under the editor (above it when there is no room below).</summary>
        private void PlaceBelowEditor()
        {
            FieldPackEditor editor = m_ownerField.OwnerFieldPack.OwnerEditor;
            Form form = editor.FindForm();
            if (form != null && form != this && Owner != form)
                Owner = form;

            Point location = editor.PointToScreen(new Point(editor.IsRightToLeft ? editor.Width - Width : 0, editor.Height));
            Rectangle area = Screen.FromControl(editor).WorkingArea;
            if (location.Y + Height > area.Bottom)
                location.Y = editor.PointToScreen(Point.Empty).Y - Height;
            Location = location;
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (!Visible)
                return;
            // A click on the drop-down button closes the drop-down through the button itself.
            FieldPackEditor editor = m_ownerField.OwnerFieldPack.OwnerEditor;
            Rectangle button = editor.RectangleToScreen(editor.GetAdjustedRect(m_ownerField.CurrentlyDisplayedAtRect));
            if (!button.Contains(MousePosition))
                FireMustBeClosedEvent(false);
        }
    }
}
