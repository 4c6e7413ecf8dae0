using System;
using System.Drawing;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// UI for Frame, a part of the DateTime or Duration custom format
    /// </summary>
    /// <remarks>
    /// <para>
    /// Like all fields, this class is created internally by FieldPacks
    /// like DateTimeFieldPack or TimeSpanFieldPack and the nature of those FieldPacks
    /// is defined by their Format property. For DateTimeFieldPack or
    /// TimeSpanFieldPack, the format is like a Windows format. See the MSDN documentation on 
    /// Custom Date and Time strings for more information.
    /// </para>
    /// <para>
    /// Note that menu items from the ContextMenuStrip of editors work at the field
    /// level and the value of this property is treated in a different way when
    /// it is copied, pasted or cleared. For example, when copying a FrameField, the value of this
    /// property will be copied.
    /// </para>
    /// <para>
    /// <img src="DateTime_Custom_Formats.GIF"/>
    /// </para>
    /// </remarks>
    public class FrameField : DateTimeField
    {
        /// <summary>
        /// Kept as a double so a fractional rate stays exact; only the digit count and the upper
        /// bound passed to the base are truncated or rounded.
        /// </summary>
        private double m_framesPerSecond;

        /// <summary>
        /// Define the name for <see cref="T:RenbeTra.SmartFieldPackEditor.DateTimePack.DateTimeField"/> dedicated to frames. 
        /// Use this value if you want to set by code the defauft text to be copied. See <see cref="P:RenbeTra.SmartFieldPackEditor.CopyToClipboardEventArgs.DefaultText"/>
        /// </summary>
        public static readonly string FieldName = "FrameField";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="customFormat">Custom format of this field</param>
        /// <param name="framesPerSecond">Frame rate</param>
        public FrameField(string customFormat, double framesPerSecond) :
            base(FieldName, customFormat, ((int)framesPerSecond).ToString().Length, 0, (int)Math.Round(framesPerSecond) - 1)
        {
            m_framesPerSecond = framesPerSecond;
        }

        /// <summary>
        /// Gets the frame rate
        /// </summary>
        public double FramesPerSecond
        {
            get { return m_framesPerSecond; }
        }

        /// <summary>
        /// The text alignment for this field. Always returns Field.TextAlignments.Left, no matter if a Window format is specified or not.
        /// </summary>
        public override Field.TextAlignments TextAlignment
        {
            get
            {
                return TextAlignments.Left;
            }
        }

        /// <summary>
        /// Gets the size of this field
        /// </summary>
        /// <param name="graphics">Graphics used</param>
        /// <returns>The size of this field</returns>
        public override Size GetSize(Graphics graphics)
        {
            // With a 'V' format, or when the pack is not fixed width, the width follows the text,
            // so the base measures it each time.
            if (!OwnerFieldPack.FixedWidth || CustomFormat[0] == 'V')
                return base.GetSize(graphics);

            // The measured size is cached in MaxSize. Only a 'v' format fills it, so for any other
            // format this returns whatever MaxSize already holds.
            if (MaxSize == Size.Empty)
            {
                if (CustomFormat[0] == 'v')
                    MaxSize = GetSize(graphics, new string('0', MaxChars));
            }
            return MaxSize;
        }

        /// <summary>
        /// Gets the text that should be displayed by this field for the specified value.
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Text for the specified value</returns>
        public override string GetText(object value)
        {
            // A 'V' format shows the number as is, with no zero padding.
            if (CustomFormat[0] == 'V')
                return value.ToString();

            // This builds a zero-padded format, for example "{0:00}" when MaxChars is 2, so 7 is
            // shown as "07". The value must unbox to an int, or the cast throws.
            string format = new string('0', MaxChars);
            format = "{0:" + format + "}";
            return string.Format(format, (int)value);
        }

        /// <summary>
        /// Gets or sets the text for the current value
        /// </summary>
        /// <remarks>
        /// <para>
        /// Unless <see cref="P:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.EditionInProgress"/> is set to false, a zero based index is appended
        /// to indicate where inside the field are located the displayed characters
        /// because they (because of their translation) can be different from what the
        /// ValueText property returns. For example, in TimeSpanFieldPack, the Text
        /// property will return dd\.hh\:mm\:ss whereas the ValueText property will
        /// return dd.hh:mm:ss. See why this difference here 
        /// <see cref="P:RenbeTra.SmartFieldPackEditor.FieldPackEditor.LocalizeLiterals"/>
        /// </para>
        /// </remarks>
        public override string Text
        {
            get
            {
                // While editing, the base text is returned with its position index. Otherwise the
                // text is rebuilt from Value.
                if (EditionInProgress)
                    return base.Text;
                else
                    return GetText(Value);
            }
        }
    }
}
