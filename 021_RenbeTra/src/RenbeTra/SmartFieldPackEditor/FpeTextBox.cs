using System.Windows.Forms;
using System.ComponentModel;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Activable by TextBoxFieldPack. Do not create this kind of
    /// control with Visual studio. This control cannot be seen
    /// in the toolbox
    /// </summary>
    /// <remarks>
    /// The properties and methods for this control are emulated from TextBox
    /// </remarks>
    [ToolboxItem(false)]
    public class FpeTextBox : TextBox
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>
        /// The properties and methods for this control are emulated from TextBox
        /// </remarks>
        public FpeTextBox() {}
    }
}
