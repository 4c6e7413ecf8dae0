using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Colors and shape used to draw an editor or its drop-down content. An editor hands a copy (Clone) to its
    /// drop-down calendar, which becomes that copy's owner.
    /// </summary>
    public class CustomDrawManager : ICloneable
    {
        private Control m_owner;

        public CustomDrawManager(Control owner)
        {
            m_owner = owner;
        }

        /// <summary>Gets or sets the control drawn with this manager.</summary>
        public Control Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// <summary>Background of the owner: its BackColor, or the control color while it is disabled.</summary>
        public virtual Color GetEditorBackColor()
        {
            if (m_owner == null)
                return SystemColors.Window;
            return m_owner.Enabled ? m_owner.BackColor : SystemColors.Control;
        }

        /// <summary>Color of the marks drawn on buttons.</summary>
        public virtual Color GetButtonTextColor(bool enabled)
        {
            return enabled ? SystemColors.ControlText : SystemColors.GrayText;
        }

        /// <summary>
        /// Region that shapes a drop-down window holding the owner. The plain look is rectangular, so no region is
        /// needed and null is returned.
        /// </summary>
        public virtual Region GetRegion()
        {
            return null;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
