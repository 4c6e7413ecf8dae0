using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    //==============================================================================================================================
    /// <summary>This is the base class to create SmartFieldPackEditor fields.</summary>
    [ToolboxItem(false)]
    public class Field : Component, IBindableComponent
    {
        #region Constructors & Destructor
        /// <summary>Initialize a new instance of the Field class.</summary>
        public Field()
        {
        }
        #endregion

        #region Public Events
        /// <summary>The delegate to use for handling cancellable events.</summary>
        public event CancelEventHandler Validating;
        /// <summary>The delegate to use for handling Field.ValueChanged events.</summary>
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
        /// <summary>Occurs when the field value changes.</summary>
        public event Field.ValueChangedEventHandler ValueChanged;
        #endregion

        #region Public Properties
        /// <summary>Gets or sets the name of the field.</summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        /// <summary>Gets or sets the index of the field in the FieldPack.</summary>
        public int Index
        {
            get { return m_iIndex; }
            internal set { m_iIndex = value; }
        }
        /// <summary>Gets or sets the rectangle (using SmartFieldPackEditor coordinates) where the field is currently displayed.</summary>
        public Rectangle CurrentlyDisplayedAtRect
        {
            get { return m_rectCurrentlyDisplayedAt; }
            set { m_rectCurrentlyDisplayedAt = value; }
        }
        /// <summary>Gets the edition buffer of the field.</summary>
        public char[] EditionBuffer { get { return m_editionBuffer; } }
        /// <summary>Gets or sets the owner FieldPack.</summary>
        public virtual FieldPack OwnerFieldPack
        {
            get { return m_oxOwnerFieldPack; }
            set
            {
                if (m_oxOwnerFieldPack != null)
                    m_oxOwnerFieldPack.FontChanged -= new RenbeTra.SmartFieldPackEditor.FieldPack.FontChangedEventHandler(OnOwnerFieldFontChanged);
                // The previous pack's FontChanged handler is removed first, so a field moved
                // between packs only reacts to its current owner's font changes.
                m_oxOwnerFieldPack = value;
                if (m_oxOwnerFieldPack != null)
                {
                    // Adopting a new owner overwrites any SeparatorWidth set earlier, so set
                    // SeparatorWidth after assigning the owner if it should differ from the pack's
                    // FieldSeparatorWidth.
                    m_oxOwnerFieldPack.FontChanged += new RenbeTra.SmartFieldPackEditor.FieldPack.FontChangedEventHandler(OnOwnerFieldFontChanged);
                    // Reset SeparatorWidth because OwnerFieldPack.FieldSeparatorWidth is used if this.SeparatorWidth is not set.
                    m_iSeparatorWidth = m_oxOwnerFieldPack.FieldSeparatorWidth;
                }
            }
        }
        /// <summary>Gets the collection of data-binding associated with the field.</summary>
        public ControlBindingsCollection DataBindings
        {
            get
            {
                if (m_oxDataBindings == null)
                {
                    m_oxDataBindings = new ControlBindingsCollection(this);
                }
                return m_oxDataBindings;
            }
        }
        /// <summary>Gets or sets the collection of CurrencyManager for simple-bound controls and the PropertyManager for complex-bound controls to this Field.</summary>
        /// <remarks>If the BindingContext has not been explicitly set or inherited, calling this property sets it to a new instance of BindingContext.</remarks>
        public virtual BindingContext BindingContext
        {
            // Binding context is delegated to the owner pack, so reading or setting it before
            // OwnerFieldPack is assigned throws.
            get { return OwnerFieldPack.BindingContext; }
            set { OwnerFieldPack.BindingContext = value; }
        }
        /// <summary>Gets or sets the value of the field.</summary>
        [Bindable(true)]
        public virtual object Value
        {
            get { return m_oValue; }
            set
            {
                // The event fires only on a real change: null to non-null, non-null to null, or
                // two non-null values that Equals reports as different. Assigning an equal value
                // raises nothing.
                if ((value == null && m_oValue != null) || (m_oValue == null && value != null) || (m_oValue != null && value != null && !value.Equals(m_oValue)))
                {
                    // The value is stored before ValueChanged is raised, so handlers reading Value
                    // see the new value.
                    m_oValue = value;
                    if (ValueChanged != null)
                        ValueChanged(this, new ValueChangedEventArgs(value));
                }
            }
        }
        /// <summary>Gets the textual representation of the field value.</summary>
        public virtual string Text
        {
            get { if(Value == null) return ""; else return Value.ToString(); }
        }
        /// <summary>Gets or sets the width of the separator line after this field. Default value is the value of FieldPack.FieldSeparatorWidth value.</summary>
        public int SeparatorWidth
        {
            get { return m_iSeparatorWidth; }
            set 
            { 
                m_iSeparatorWidth = value;
                if (OwnerFieldPack != null)
                {
                    if (OwnerFieldPack.OwnerEditor != null)
                        OwnerFieldPack.OwnerEditor.Invalidate();
                }
            }
        }
        /// <summary>Gets or sets whether the field is readonly.</summary>
        public virtual bool ReadOnly
        {
            get { return m_bReadOnly; }
            set { m_bReadOnly = value; }
        }
        /// <summary>Gets wether the field could be selected by mouse or keyboard.</summary>
        /// <remarks>If field is not selectable, it will be skipped when user navigates it by clicking and/or TABbing.</remarks>
        public virtual bool Selectable
        {
            get { return m_bSelectable; }
            set { m_bSelectable = value; }
        }
        /// <summary>Gets or sets wether the field could be edited (by a key).</summary>
        /// <remarks>If field is not typeable, its FieldPack will not be put in edition state when the user types characters.</remarks>
        public virtual bool Typeable
        {
            get { return m_bTypeable; }
            set { m_bTypeable = value; }
        }
        /// <summary>Gets or sets wether the field could be triggered by mouse click or keys SPACE/ENTER.</summary>
        /// <remarks>If field is not actionable, a OnAction notification (if field is a IActionListener) will not be sent.</remarks>
        public virtual bool Actionable
        {
            get { return m_bActionable; }
            set { m_bActionable = value; }
        }
        /// <summary>Gets if the field is currently selected.</summary>
        public bool Selected
        {
            // Requires both an owner pack and an owner editor; with either missing this throws
            // instead of returning false.
            get { return OwnerFieldPack.OwnerEditor.SelectedField == this; }
        }
        /// <summary>Gets or sets the field foreground color.</summary>
        public virtual Color ForeColor
        {
            get
            {
                // AL is not implied in the form's inheritance. Compute inheritance manually.
                if (m_ForeColor.IsEmpty)
                    return m_oxOwnerFieldPack.ForeColor;
                return m_ForeColor;
            }
            set
            {
                m_ForeColor = value;
                m_oxOwnerFieldPack.OnVisualAttributeChanged();
            }
        }
        /// <summary>Gets or sets the field background color.</summary>
        public virtual Color BackColor
        {
            get
            {
                // AL is not implied in the form's inheritance. Compute inheritance manually.
                if (m_BackColor.IsEmpty)
                    return m_oxOwnerFieldPack.BackColor;
                return m_BackColor;
            }
            set 
            { 
                m_BackColor = value; 
                m_oxOwnerFieldPack.OnVisualAttributeChanged();
            }
        }
        /// <summary>Gets or sets the field text bold state.</summary>
        public bool Bold
        {
            get
            {
                // AL is not implied in the form's inheritance. Compute inheritance manually.
                if (m_FontBold.IsNull)
                    return m_oxOwnerFieldPack.Font.Bold;
                return m_FontBold.Value;
            }
            set 
            { 
                m_FontBold.Value = value;
                m_oxOwnerFieldPack.OnVisualAttributeChanged();
                // Changing the style invalidates the cached measurement the same way an owner font
                // change does, by clearing MaxSize.
                OnOwnerFieldFontChanged(this, new EventArgs());
            }
        }
        /// <summary>Gets or sets the field text italic state.</summary>
        public bool Italic
        {
            get
            {
                // AL is not implied in the form's inheritance. Compute inheritance manually.
                if (m_FontItalic.IsNull)
                    return m_oxOwnerFieldPack.Font.Italic;
                return m_FontItalic.Value;
            }
            set 
            { 
                m_FontItalic.Value = value;
                m_oxOwnerFieldPack.OnVisualAttributeChanged();
                OnOwnerFieldFontChanged(this, new EventArgs());
            }
        }
        /// <summary>Gets or sets the field text underline state.</summary>
        public bool Underline
        {
            get
            {
                // AL is not implied in the form's inheritance. Compute inheritance manually.
                if (m_FontUnderline.IsNull)
                    return m_oxOwnerFieldPack.Font.Underline;
                return m_FontUnderline.Value;
            }
            set 
            { 
                m_FontUnderline.Value = value;
                m_oxOwnerFieldPack.OnVisualAttributeChanged();
                OnOwnerFieldFontChanged(this, new EventArgs());
            }
        }
        /// <summary>Gets or sets the font of the field.</summary>
        public virtual Font Font
        {
            get 
            {
                // With no style flag set the pack's own Font object is returned unchanged;
                // otherwise a new Font is built on every read, so each call allocates.
                Font f = m_oxOwnerFieldPack.Font;
                if (Bold || Italic || Strikeout || Underline)
                    f = new Font(f, (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0) | (Strikeout ? FontStyle.Strikeout : 0) | (Underline ? FontStyle.Underline : 0));
                return f;
            }
        }
        /// <summary>Gets or sets the field text strikeout state.</summary>
        public bool Strikeout
        {
            get
            {
                // AL is not implied in the form's inheritance. Compute inheritance manually.
                if (m_FontStrikeout.IsNull)
                    return m_oxOwnerFieldPack.Font.Strikeout;
                return m_FontStrikeout.Value;
            }
            set 
            { 
                m_FontStrikeout.Value = value;
                // Unlike Bold, Italic and Underline, this setter does not clear MaxSize.
                m_oxOwnerFieldPack.OnVisualAttributeChanged();
            }
        }
        /// <summary>Gets the alignment of the text when displayed.</summary>
        public virtual TextAlignments TextAlignment
        {
            get { return TextAlignments.Center; }
        }
        /// <summary>Gets the maximum size a field can be (according to its value).</summary>
        protected Size MaxSize
        {
            get { return m_MaxSize; }
            set { m_MaxSize = value; }
        }
        /// <summary>Gets or sets if field is in edition state. Ending the edition commits the changes.</summary>
        public virtual bool EditionInProgress
        {
            get { return m_bEditionInProgress; }
            set
            {
                // Starting an edition resets the type position to 0, so typing begins at the first
                // buffer slot.
                if (!m_bEditionInProgress)
                {
                    if (value)
                    {
                        CurrentTypePos = 0;
                    }
                }
                // The flag is cleared before CommitChanges runs. CommitChanges itself sets
                // EditionInProgress to false, and because the flag is already false that nested
                // call does not commit again.
                if (m_bEditionInProgress && !value)
                {
                    m_bEditionInProgress = value;
                    CommitChanges();
                }
                else
                    m_bEditionInProgress = value;

                // Outside an edition the type position is always -1, which ValueCurrentlyInEdition
                // reads as "use the committed Value".
                if (!m_bEditionInProgress)
                {
                    CurrentTypePos = -1;
                }
            }
        }
        #endregion

        #region Protected Properties
        /// <summary>Gets the value specified by the user so far.</summary>
        protected virtual Int32 ValueCurrentlyInEdition
        {
            get
            {
                if (CurrentTypePos == -1)
                    return (Int32)Value;

                Int32 iRes = 0;
                // The typed characters are combined as digits with the most significant first. For
                // example, with CurrentTypePos 2 and buffer values 1 and 5, the result is 1*10 +
                // 5*1 = 15. The char code itself is multiplied, so the buffer must hold numeric
                // values 0 to 9, not '0' to '9'.
                for (int i = 0; i < CurrentTypePos; i++)
                {
                    iRes += EditionBuffer[i] * (Int32)Math.Pow(10, CurrentTypePos - i - 1);
                }
                return iRes;
            }
        }
        /// <summary>Gets or sets position of the next digit to be typed .</summary>
        protected Int32 CurrentTypePos
        {
            get { return m_iCurrentTypePos; }
            set { m_iCurrentTypePos = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>Releases the unmanaged resources used by the Component and optionally releases the managed resources.</summary>
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                if (m_oxDataBindings != null)
                {
                    // Detach all bindings from the Field.
                    m_oxDataBindings.Clear();
                }
                // Only the reference is dropped; the FontChanged handler added in the
                // OwnerFieldPack setter stays attached to the pack.
                m_oxOwnerFieldPack = null;
            }

            base.Dispose(bDisposing);
        }
        /// <summary>Gets or sets the maximum number of characters a field can hold in the edition buffer. This is useful when edition buffer can only store digits. Then, this property is used to define field value data-type max length. For instance, if field can hold up to 3 digits, buffer should be able to store 3 characters.</summary>
        public int MaxChars
        {
            get { return m_iMaxChars; }
            set 
            { 
                m_iMaxChars = value;
                // Setting MaxChars replaces the buffer with a new empty one, so anything typed so
                // far is discarded.
                m_editionBuffer = new char[m_iMaxChars];
            }
        }
        /// <summary>Manage notification of field font changed.</summary>
        void OnOwnerFieldFontChanged(object sender, EventArgs e)
        {
           // An empty size marks the cached maximum size as stale so it is measured again with the
           // new font.
           MaxSize = Size.Empty;
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Manage notification of field editor lost focus. This sets the EditionInProgress flag of the Field.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Event parameters.</param>
        protected virtual void OnEditorLostFocus(object sender, EventArgs e)
        {
            EditionInProgress = false;
        }
        /// <summary>Raises the Validating event of the Field.</summary>
        internal void RaiseValidating(CancelEventArgs e)
        {
            if (Validating != null) Validating(this, e);
        }

        /// <summary>
        /// Gets the text representation of the field with the specified value.
        /// </summary>
        /// <param name="value">Value in usage.</param>
        /// <returns>Text representation of the field.</returns>
        public virtual string GetText(object value)
        {
            return this.Text;
        }
        /// <summary>Notify a Field of deselection.</summary>
        public virtual void OnDeselect()
        {
            if (m_oxOwnerFieldPack != null)
                m_oxOwnerFieldPack.OwnerEditor.LostFocus -= new EventHandler(OnEditorLostFocus);
            // Losing selection ends any edition, which commits it through the EditionInProgress
            // setter.
            EditionInProgress = false;
        }
        /// <summary>Notify a Field of selection.</summary>
        public virtual void OnSelect()
        {
            // Requires an owner pack with an owner editor. While selected, the editor losing focus
            // ends the edition.
            m_oxOwnerFieldPack.OwnerEditor.LostFocus += new EventHandler(OnEditorLostFocus);
        }
        /// <summary>
        /// Transform rectangle taking account of the SmartFieldPackEditor's RTL property.
        /// </summary>
        /// <param name="rect">Rectangle to transform.</param>
        /// <returns>Transformed rectangle.</returns>
        protected Rectangle TranformRectIfRTL(Rectangle rect)
        {
            return OwnerFieldPack.OwnerEditor.GetAdjustedRect(rect);
        }
        /// <summary>Draw the field.</summary>
        /// <param name="graphics">GDI+. Graphics to use to draw the field.</param>
        /// <param name="rect">Area to draw.</param>
        /// <param name="selected">Is field selected.</param>
        public virtual void Draw(System.Drawing.Graphics graphics, Rectangle rect, bool selected)
        {
            if(selected)
            {
                if (OwnerFieldPack.Enabled)
                {
                    Rectangle _rect;
                    _rect = rect;
                    // In right-to-left layout the highlight is shifted one pixel left before being
                    // widened by one pixel on each side, so it is not painted off the mirrored
                    // edge.
                    if (OwnerFieldPack.OwnerEditor.IsRightToLeft)
                        _rect.Offset(-1, 0);
                    _rect.Inflate(1, 0);

              // The field highlight is skipped while the pack is dropped down and the editor
              // highlights the whole pack instead, so the highlight is not painted twice.
              if (!(this.OwnerFieldPack.InEditionWithDropDown && this.OwnerFieldPack.OwnerEditor.HighlightPackWhenDroppedDown))
                    {
                 using (Brush b = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Highlight))
                  {
                   graphics.FillRectangle(b, this.TranformRectIfRTL(_rect));
                 }
               }
                }
            }

            // Colour priority: selected in an enabled pack uses the highlight text colour;
            // otherwise a disabled editor or pack uses the disabled colour, a read-only field uses
            // the read-only colour, and only then the field's own ForeColor.
            Color textColor = (selected && this.OwnerFieldPack.Enabled) ? SystemColors.HighlightText : ((this.OwnerFieldPack.OwnerEditor.Enabled && this.OwnerFieldPack.Enabled) ? (this.ReadOnly ? this.OwnerFieldPack.OwnerEditor.ReadonlyForeColor : this.ForeColor) : this.OwnerFieldPack.OwnerEditor.DisabledForeColor);

            // Center maps to DT_CENTER, Left to 0, and Right to DT_RIGHT. In right-to-left layout Left and Right
            // are swapped so alignment follows the reading direction, while center stays DT_CENTER.
            int format = this.TextAlignment == TextAlignments.Center ? Win32Calls.DT_CENTER : this.TextAlignment == TextAlignments.Left ? 0 : Win32Calls.DT_RIGHT;
            if (this.OwnerFieldPack.OwnerEditor.IsRightToLeft)
            {
                if (format == 0)
                    format = Win32Calls.DT_RIGHT;
                else if (format == Win32Calls.DT_RIGHT)
                    format = 0;
            }
            Rectangle textRect = this.TranformRectIfRTL(rect);
			// The alignment code is combined with the extra flags DT_SINGLELINE and DT_VCENTER, plus
			// DT_RTLREADING only in right-to-left layout.
			Win32Calls.DrawText(graphics, this.Text, ref textRect, this.Font, textColor, format | Win32Calls.DT_SINGLELINE | Win32Calls.DT_VCENTER | (this.OwnerFieldPack.OwnerEditor.IsRightToLeft ? Win32Calls.DT_RTLREADING : 0));
		}
        /// <summary>Determine the bounds rectangle (width & height) of the field.</summary>
        /// <param name="graphics">GDI+. Graphics to use to draw the field.</param>
        /// <returns>The rectangle area of the field.</returns>
        public virtual Size GetSize(System.Drawing.Graphics graphics)
        {
            return GetSize(graphics, Text);
        }
        /// <summary>Compute rectangle area of a string if drawn using the specified font.</summary>
        /// <param name="graphics">GDI+. Graphics to use to draw the text.</param>
        /// <param name="text">String to be drawn.</param>
        /// <returns>The rectangle area of text.</returns>
        protected Size GetSize(System.Drawing.Graphics graphics, string text)
        {
            int fit;
            int fit_adv;
			Size res = Win32Calls.GetTextExtentExt(graphics, text, this.Font, out fit, out fit_adv);
			// The height comes from the font rather than the measured text, so an empty string
			// still yields a full line height.
			res.Height = this.Font.Height;
			return res;
        }
        /// <summary>Behaviour when Field.Value is incremented.</summary>
        public virtual void Increment()
        {
        }
        /// <summary>Behaviour when Field.Value is decremented.</summary>
        public virtual void Decrement()
        {
        }
        /// <summary>Behaviour when Home key is pressed.</summary>
        public virtual void GoHome()
        {
        }
        /// <summary>Behaviour when End key is pressed.</summary>
        public virtual void GoEnd()
        {
        }
        /// <summary>Behaviour when edition is ended by user.</summary>
        protected virtual void CommitChanges()
        {
            EditionInProgress = false;
        }
        /// <summary>Determines whether a character can be accepted during edition.</summary>
        /// <param name="c"></param>
        /// <returns>true is the character passed is allowed, false otherwise.</returns>
        public virtual bool IsValidChar(char c)
        {
            return false;
        }
        /// <summary>Notify a Field of keypress.</summary>
        /// <param name="e"></param>
        /// <param name="outOfEdition"></param>
        public virtual void OnKeyPress(KeyPressEventArgs e, out bool outOfEdition)
        {
            outOfEdition = false;
        }
        /// <summary>Notify a Field of keydown.</summary>
        /// <param name="e"></param>
        public virtual void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // A read-only field ignores all navigation and change keys.
            if (ReadOnly) return;

            if (e.KeyCode == System.Windows.Forms.Keys.Up || e.KeyCode == System.Windows.Forms.Keys.Add)
            {
                // Any in-progress edition is ended, and so committed, before the value is stepped,
                // so the step applies to the committed value.
                EditionInProgress = false;
                Increment();
            }
            else if(e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Subtract)
            {
                EditionInProgress = false;
                Decrement();
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Home)
            {
                EditionInProgress = false;
                // Home only acts without modifier keys, but the edition still ends with any
                // modifiers. End acts regardless of modifiers.
                if (e.Modifiers == Keys.None)
                {
                    GoHome();
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.End)
            {
                EditionInProgress = false;
                GoEnd();
            }
        }

        /// <summary>Notify a Field of mouse wheel event.</summary>
        /// <param name="e"></param>
        public virtual void OnMouseWheel(MouseEventArgs e)
        {
            EditionInProgress = false;

            // Each 120 units of wheel delta is one step, and integer division drops any remainder.
            // For example, a delta of 240 gives 2 increments, -360 gives 3 decrements, and 60
            // gives none.
            int iCount = e.Delta / 120;
            if(iCount > 0)
            {
                for (int i = 0; i < iCount; i++)
                    Increment();
            }
            else
            {
                // This branch also covers zero, where the loop runs no times.
                for (int i = 0; i > iCount; i--)
                    Decrement();
            }
        }
        /// <summary>Notify a Field of mouse down.</summary>
        /// <param name="e"></param>
        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }
        /// <summary>Notify a Field of mouse up.</summary>
        /// <param name="e"></param>
        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }
        /// <summary>Notify a Field of mouse move.</summary>
        /// <param name="e"></param>
        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }
        /// <summary>Notify a Field of mouse enter.</summary>
        /// <param name="e"></param>
        public virtual void OnMouseEnter(EventArgs e)
        {
        }
        /// <summary>Notify a Field of mouse leave.</summary>
        /// <param name="e"></param>
        public virtual void OnMouseLeave(EventArgs e)
        {
        }
        #endregion
        private string m_name;
        private int m_iIndex;
        private Rectangle m_rectCurrentlyDisplayedAt = System.Drawing.Rectangle.Empty;
        private int m_iSeparatorWidth = 1;
        private char[] m_editionBuffer;
        private int m_iMaxChars;
        private FieldPack m_oxOwnerFieldPack;
        private System.Windows.Forms.ControlBindingsCollection m_oxDataBindings;
        private object m_oValue;
        private bool m_bReadOnly = false;
        private bool m_bSelectable = true;
        private bool m_bActionable = false;
        private bool m_bTypeable = true;
        private bool m_bEditionInProgress = false;

        private Color m_ForeColor = Color.Empty;
        private Color m_BackColor = Color.Empty;

        private StyleFlag m_FontBold = new StyleFlag();
        private StyleFlag m_FontItalic = new StyleFlag();
        private StyleFlag m_FontUnderline = new StyleFlag();
        private StyleFlag m_FontStrikeout = new StyleFlag();
        private Size m_MaxSize = Size.Empty;
        private Int32 m_iCurrentTypePos = -1;

        /// <summary>
        /// Specifies the alignment of a Field text when displayed.
        /// </summary>
        public enum TextAlignments
        {
            /// <summary>
            /// Field's text will be display aligned to left edge of the field.
            /// </summary>
            Left,
            /// <summary>
            /// Field's text will be display aligned to right edge of the field.
            /// </summary>
            Right,
            /// <summary>
            /// Field's text will be display centered in field's rectangle.
            /// </summary>
            Center
        };
    }
}
