using System;
using System.ComponentModel; //for DefaultValue attribute
using System.Windows.Forms;
using RenbeTra.SmartFieldPackEditor;

namespace RenbeTra.SmartFieldPackEditor.Duration
{
    /// <summary>
    /// DataGridViewColumn for <see cref="T:RenbeTra.SmartFieldPackEditor.Duration.TimeSpanEditorCell"/>
    /// </summary>
    public class TimeSpanEditorColumn : DataGridViewColumn
    {
        private bool m_showUpDown = false;
        private bool m_showCheckBox = false;
        private bool m_toggleValueAtBorders = false;
        private bool m_acceptsDeleteKey = false;
        private bool m_acceptsBackSpaceKey = false;
        private TimeSpan m_minDuration = TimeSpan.Zero;
        /// <summary>
        /// MaxValue stands for no upper limit. See MaxDuration, which maps zero to it.
        /// </summary>
        private TimeSpan m_maxDuration = TimeSpan.MaxValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public TimeSpanEditorColumn()
            : base(new TimeSpanEditorCell())
        { }

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns>Object cloned</returns>
        public override object Clone()
        {
            // base.Clone does not know these properties, so each one is copied by hand. A new
            // property must be added here too, or cloned columns will lose it.
            TimeSpanEditorColumn editorColumn = (TimeSpanEditorColumn)base.Clone();
            editorColumn.ShowUpDown = ShowUpDown;
            editorColumn.ShowCheckBox = ShowCheckBox;
            editorColumn.MinDuration = MinDuration;
            editorColumn.MaxDuration = MaxDuration;
            editorColumn.ChangeValueAtFieldBounds = ChangeValueAtFieldBounds;
            editorColumn.AcceptsDeleteKey = AcceptsDeleteKey;
            editorColumn.AcceptsBackSpaceKey = AcceptsBackSpaceKey;
            return editorColumn;
        }

        /// <summary>
        /// Gets or sets cell template
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // A null template is passed through to the base without any type check.
                if (value != null) //null is authorized in DataGridView.DataGridViewColumnCollection public methods
                {
                    // Ensure that the cell used for the template is of a compatible type.
                    if (!typeof(TimeSpanEditorCell).IsAssignableFrom(value.GetType()))
                    {
                        throw new InvalidCastException("Unexpected cell type: Cell should be of a TimeSpanEditorCell or a derived Type.");
                    }
                }

                // Call the base class property.
                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// Indicate if the backside colored part should have up and down arrows.
        /// </summary>
        /// <remarks>See <see cref="P:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.ShowUpDown"/>. Can be overriden per field
        /// by specifying <see cref="P:RenbeTra.SmartFieldPackEditor.TimeSpanFieldPack.ShowUpDown"/> or
        /// using the FieldAdded event</remarks>
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowUpDown
        {
            get { return m_showUpDown; }
            set { m_showUpDown = value; }
        }

        /// <summary>
        /// Indicate if editors should have a checkbox at their right by default
        /// </summary>
        /// <remarks>See <see cref="P:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.ShowCheckBox"/>. Can be overriden per field
        /// by specifying <see cref="P:RenbeTra.SmartFieldPackEditor.TimeSpanFieldPack.ShowCheckBox"/> or
        /// using the FieldAdded event</remarks>
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowCheckBox
        {
            get { return m_showCheckBox; }
            set { m_showCheckBox = value; }
        }

        /// <summary>
        /// Gets or sets the minimum duration
        /// </summary>
        [Category("Data")]
        [TypeConverter(typeof(SfpeTimeSpanConverter))]
        public TimeSpan MinDuration
        {
            get { return m_minDuration; }
            set { m_minDuration = value; }
        }

        /// <summary>
        /// Gets or sets the maximum duration
        /// </summary>
        [Category("Data")]
        [TypeConverter(typeof(SfpeTimeSpanConverter))]
        public TimeSpan MaxDuration
        {
            get { return m_maxDuration; }
            set
            {
                // Zero is read as no maximum, so a zero MaxDuration can never be stored.
                if (value == TimeSpan.Zero)
                    value = TimeSpan.MaxValue;

                m_maxDuration = value;
            }
        }

        /// <summary>
        /// Indicated what should be done when pressing the down arrow and the value is FieldPackEditor.MinDuration. Reverse for the up arrow
        /// </summary>
        /// <remarks>See <see cref="P:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.ToggleValueAtFieldBounds"/>. Can be overriden per field
        /// by specifying <see cref="P:RenbeTra.SmartFieldPackEditor.TimeSpanFieldPack.ChangeValueAtFieldBounds"/> or
        /// using the FieldAdded event. True to change the value (i.e. switch between min and max), otherwise false</remarks>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool ChangeValueAtFieldBounds
        {
            get { return m_toggleValueAtBorders; }
            set { m_toggleValueAtBorders = value; }
        }

        /// <summary>
        /// Indicated what should be done when pressing the delete key, if true, or does nothing if false
        /// </summary>
        /// <remarks>See <see cref="P:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.AcceptsDeleteKey"/>. Can be overriden per field
        /// by specifying <see cref="P:RenbeTra.SmartFieldPackEditor.TimeSpanFieldPack.AcceptsDeleteKey"/> or
        /// using the FieldAdded event</remarks>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AcceptsDeleteKey
        {
            get { return m_acceptsDeleteKey; }
            set { m_acceptsDeleteKey = value; }
        }

        /// <summary>
        /// Indicated what should be done when pressing the back space key, if true, or does nothing if false
        /// </summary>
        /// <remarks>See <see cref="P:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.AcceptsBackSpaceKey"/>. Can be overriden per field
        /// by specifying <see cref="P:RenbeTra.SmartFieldPackEditor.TimeSpanFieldPack.AcceptsBackSpaceKey"/> or
        /// using the FieldAdded event</remarks>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AcceptsBackSpaceKey
        {
            get { return m_acceptsBackSpaceKey; }
            set { m_acceptsBackSpaceKey = value; }
        }
    }
}
