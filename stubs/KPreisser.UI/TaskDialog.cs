// Stands in for the KPreisser TaskDialog library: shows a TaskDialogPage as a plain modal
// WinForms dialog (icon, instruction, text, expandable details, custom or OK buttons).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KPreisser.UI
{
    public class TaskDialog : IDisposable
    {
        private readonly TaskDialogPage page;
        private Form form;

        public TaskDialog(TaskDialogPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Shows the page and returns when the dialog is closed.
        /// </summary>
        public void Show()
        {
            form = BuildForm();
            form.ShowDialog();
            form.Dispose();
            form = null;
        }

        public void Dispose()
        {
            form?.Dispose();
        }

        private Form BuildForm()
        {
            var dialog = new Form
            {
                Text = Application.ProductName,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(12)
            };
            var layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = false,
                Dock = DockStyle.Fill
            };
            dialog.Controls.Add(layout);

            var icon = page.Icon == TaskDialogStandardIcon.Error ? SystemIcons.Error
                : page.Icon == TaskDialogStandardIcon.Warning ? SystemIcons.Warning : null;
            var heading = new Label
            {
                Name = "instruction",
                Text = page.Instruction,
                AutoSize = true,
                MaximumSize = new Size(420, 0),
                Font = new Font(dialog.Font.FontFamily, 12f, FontStyle.Bold),
                ForeColor = Color.FromArgb(0, 51, 153)
            };
            if (icon != null)
            {
                heading.Image = icon.ToBitmap();
                heading.ImageAlign = ContentAlignment.MiddleLeft;
                heading.Padding = new Padding(icon.Width + 6, 4, 0, 4);
                heading.MinimumSize = new Size(0, icon.Height + 8);
            }

            layout.Controls.Add(heading);
            layout.Controls.Add(new Label { Name = "text", Text = page.Text, AutoSize = true, MaximumSize = new Size(420, 0) });

            if (!string.IsNullOrEmpty(page.Expander.Text))
            {
                var details = new Label { Name = "expandedText", Text = page.Expander.Text, AutoSize = true, MaximumSize = new Size(420, 0), Visible = page.Expander.Expanded };
                var toggle = new Button { Name = "expander", Text = page.Expander.CollapsedButtonText ?? "Details", AutoSize = true, FlatStyle = FlatStyle.Flat };
                toggle.Click += (sender, args) => details.Visible = page.Expander.Expanded = !details.Visible;
                layout.Controls.Add(toggle);
                layout.Controls.Add(details);
            }

            var buttons = new FlowLayoutPanel
            {
                FlowDirection = page.CustomButtonStyle == TaskDialogCustomButtonStyle.CommandLinks ? FlowDirection.TopDown : FlowDirection.RightToLeft,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = false
            };
            foreach (var custom in page.CustomButtons)
            {
                var button = new Button { Text = custom.Text, AutoSize = true, MinimumSize = new Size(90, 28) };
                if (page.CustomButtonStyle == TaskDialogCustomButtonStyle.CommandLinks)
                {
                    button.FlatStyle = FlatStyle.Flat;
                    button.TextAlign = ContentAlignment.MiddleLeft;
                    button.MinimumSize = new Size(300, 32);
                    button.Text = "\u2192 " + custom.Text + (string.IsNullOrEmpty(custom.DescriptionText) ? string.Empty : Environment.NewLine + custom.DescriptionText);
                }

                var pressed = custom;
                button.Click += (sender, args) =>
                {
                    if (pressed.OnClick())
                    {
                        dialog.Close();
                    }
                };
                buttons.Controls.Add(button);
            }

            if (page.CustomButtons.Count == 0)
            {
                var ok = new Button { Name = "ok", Text = "OK", DialogResult = DialogResult.OK, MinimumSize = new Size(90, 28), AutoSize = true };
                buttons.Controls.Add(ok);
                dialog.AcceptButton = ok;
            }

            layout.Controls.Add(buttons);
            return dialog;
        }
    }
}
