// Stands in for the KPreisser TaskDialog library (a wrapper of the Windows task dialog): the page
// members the voice client sets. The dialog itself is drawn by TaskDialog.cs as a plain form.
using System;
using System.Collections.ObjectModel;

namespace KPreisser.UI
{
    public enum TaskDialogStandardIcon
    {
        None = 0,
        Warning = 1,
        Error = 2
    }

    public enum TaskDialogCustomButtonStyle
    {
        Default = 0,
        CommandLinks = 1
    }

    public class TaskDialogPage
    {
        public string Instruction { get; set; }

        public string Text { get; set; }

        public TaskDialogStandardIcon Icon { get; set; }

        public TaskDialogCustomButtonStyle CustomButtonStyle { get; set; }

        public TaskDialogExpander Expander { get; } = new TaskDialogExpander();

        public TaskDialogCustomButtonCollection CustomButtons { get; } = new TaskDialogCustomButtonCollection();
    }

    public class TaskDialogExpander
    {
        public string Text { get; set; }

        public string CollapsedButtonText { get; set; }

        public bool Expanded { get; set; }
    }

    public class TaskDialogCustomButtonCollection : Collection<TaskDialogCustomButton>
    {
        public TaskDialogCustomButton Add(string text, string descriptionText)
        {
            var button = new TaskDialogCustomButton { Text = text, DescriptionText = descriptionText };
            Add(button);
            return button;
        }
    }

    public class TaskDialogCustomButton
    {
        public string Text { get; set; }

        public string DescriptionText { get; set; }

        public event EventHandler<TaskDialogButtonClickedEventArgs> Click;

        /// <summary>
        /// Raises Click; returns whether the dialog may close.
        /// </summary>
        internal bool OnClick()
        {
            var args = new TaskDialogButtonClickedEventArgs();
            Click?.Invoke(this, args);
            return !args.CancelClose;
        }
    }

    public class TaskDialogButtonClickedEventArgs : EventArgs
    {
        public bool CancelClose { get; set; }
    }
}
