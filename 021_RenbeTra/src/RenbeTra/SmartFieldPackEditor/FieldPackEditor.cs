using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// The editor control: shows a row of FieldPacks, each made of Fields, and lets the user select a field with
    /// the mouse, the arrow keys or Tab, type into it, step it with Up/Down or the wheel, and clear a pack with
    /// Delete/Backspace. A pack that is null is shown through its EmptyFieldPack. Packs anchored to the right
    /// (the drop-down and up-down buttons) are laid out from the right edge; the others from the left, scrolled
    /// so that the selected field stays visible.
    /// </summary>
    public class FieldPackEditor : Control
    {
        /// <summary>What a check box shown in the editor does when it is unchecked.</summary>
        public enum CheckBoxModes
        {
            /// <summary>The other field packs are disabled.</summary>
            Disable,
            /// <summary>The value is set to null.</summary>
            Nullify
        }

        public delegate void FieldPackRemovingEventHandler(object sender, FieldPackRemovingEventArgs e);

        private readonly ArrayList m_fieldPacks = new ArrayList();
        private Field m_selectedField;
        private Field m_mouseDownField;
        private Field m_hotField;
        private CustomDrawManager m_drawManager;
        private CultureInfo m_cultureInfo;
        private BorderStyle m_borderStyle = BorderStyle.Fixed3D;
        private Color m_disabledForeColor = SystemColors.GrayText;
        private Color m_readonlyForeColor = SystemColors.GrayText;
        private bool m_showCheckBox;
        private bool m_showDropDown;
        private bool m_showUpDown;
        private bool m_highlightPackWhenDroppedDown;
        private bool m_jumpToNextFieldOnEdition;
        private bool m_jumpedOnEdition;
        private DropDownButtonField m_dropDownButton;
        private int m_updateLevel;
        private bool m_layoutDirty = true;
        private int m_scrollX;
        private int m_rightLimit;

        public FieldPackEditor()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            m_drawManager = new CustomDrawManager(this);
            BackColor = SystemColors.Window;
        }

        #region Events

        public event FieldPackRemovingEventHandler FieldPackRemoving;

        public event EventHandler<FieldAddedEventArgs> FieldAdded;

        /// <summary>Occurs when a check box field is toggled; setting Cancel keeps the other packs as they are.</summary>
        public event CancelEventHandler CheckboxChanged;

        public event DropDownButtonField.DropDownEventHandler DropDown;

        public event DropDownButtonField.DropDownEventHandler CloseUp;

        #endregion Events

        #region Properties

        /// <summary>Gets or sets the culture used to format and name the field values.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CultureInfo CultureInfo
        {
            get { return m_cultureInfo ?? CultureInfo.CurrentCulture; }
            set
            {
                m_cultureInfo = value;
                Invalidate();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CustomDrawManager DrawManager
        {
            get { return m_drawManager; }
            set
            {
                m_drawManager = value;
                m_drawManager.Owner = this;
                Invalidate();
            }
        }

        [Category("Appearance"), DefaultValue(BorderStyle.Fixed3D)]
        public BorderStyle BorderStyle
        {
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                RecalcLayout();
            }
        }

        /// <summary>Width of the border drawn inside the client area.</summary>
        internal int BorderWidth
        {
            get { return m_borderStyle == BorderStyle.Fixed3D ? 2 : (m_borderStyle == BorderStyle.FixedSingle ? 1 : 0); }
        }

        [Category("Appearance")]
        public Color DisabledForeColor
        {
            get { return m_disabledForeColor; }
            set
            {
                m_disabledForeColor = value;
                Invalidate();
            }
        }

        [Category("Appearance")]
        public Color ReadonlyForeColor
        {
            get { return m_readonlyForeColor; }
            set
            {
                m_readonlyForeColor = value;
                Invalidate();
            }
        }

        /// <summary>Gets or sets whether the whole pack edited in the drop-down is drawn highlighted.</summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool HighlightPackWhenDroppedDown
        {
            get { return m_highlightPackWhenDroppedDown; }
            set
            {
                m_highlightPackWhenDroppedDown = value;
                Invalidate();
            }
        }

        /// <summary>Gets or sets whether the next field is selected once a field is completely typed.</summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool JumpToNextFieldOnEdition
        {
            get { return m_jumpToNextFieldOnEdition; }
            set { m_jumpToNextFieldOnEdition = value; }
        }

        /// <summary>Gets or sets whether a check box is shown. The control deriving from the editor adds the pack.</summary>
        [Category("Appearance"), DefaultValue(false)]
        public virtual bool ShowCheckBox
        {
            get { return m_showCheckBox; }
            set
            {
                m_showCheckBox = value;
                RecalcLayout();
            }
        }

        /// <summary>Gets or sets whether a drop-down button is shown at the right edge.</summary>
        [Category("Appearance"), DefaultValue(false)]
        public virtual bool ShowDropDown
        {
            get { return m_showDropDown; }
            set
            {
                if (m_showDropDown != value)
                {
                    m_showDropDown = value;
                    UpdateExtremityButtons();
                }
            }
        }

        /// <summary>Gets or sets whether up and down buttons are shown at the right edge.</summary>
        [Category("Appearance"), DefaultValue(false)]
        public virtual bool ShowUpDown
        {
            get { return m_showUpDown; }
            set
            {
                if (m_showUpDown != value)
                {
                    m_showUpDown = value;
                    UpdateExtremityButtons();
                }
            }
        }

        /// <summary>Height that shows one line of the font with the border.</summary>
        [Browsable(false)]
        public int PreferredHeight
        {
            get { return Font.Height + 2 * BorderWidth + 4; }
        }

        protected override Size DefaultSize
        {
            get { return new Size(120, PreferredHeight); }
        }

        /// <summary>Origin of the left-anchored fields in client coordinates (border less horizontal scroll).</summary>
        [Browsable(false)]
        public Size Offset
        {
            get { return new Size(BorderWidth - m_scrollX, 0); }
        }

        [Browsable(false)]
        public bool IsRightToLeft
        {
            get { return RightToLeft == RightToLeft.Yes; }
        }

        /// <summary>Gets the number of FieldPacks.</summary>
        [Browsable(false)]
        public int Count
        {
            get { return m_fieldPacks.Count; }
        }

        /// <summary>Gets the FieldPacks in their order.</summary>
        [Browsable(false)]
        public IEnumerable FieldPackCollection
        {
            get { return ArrayList.ReadOnly(m_fieldPacks); }
        }

        /// <summary>Gets or sets the selected field; the previous one is deselected (which ends its edition).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Field SelectedField
        {
            get { return m_selectedField; }
            set
            {
                if (m_selectedField == value)
                    return;

                Field previous = m_selectedField;
                if (previous != null)
                {
                    if (previous.OwnerFieldPack != null && previous.OwnerFieldPack.OwnerEditor != null)
                        previous.OnDeselect();
                    else
                        previous.EditionInProgress = false;
                }
                m_selectedField = value;
                if (m_selectedField != null)
                    m_selectedField.OnSelect();

                CalculateHorizontalOffset();
                Invalidate();
            }
        }

        #endregion Properties

        #region Field packs

        public void AddFieldPack(FieldPack fieldPack)
        {
            InsertFieldPack(fieldPack, m_fieldPacks.Count);
        }

        public void InsertFieldPack(FieldPack fieldPack, int index)
        {
            m_fieldPacks.Insert(index, fieldPack);
            RenumberFieldPacks();
            fieldPack.OwnerEditor = this;
            RecalcLayout();
        }

        /// <summary>Removes the pack at an index; FieldPackRemoving is raised first.</summary>
        public void RemoveFieldPack(int index)
        {
            FieldPack fieldPack = (FieldPack)m_fieldPacks[index];
            if (FieldPackRemoving != null)
                FieldPackRemoving(this, new FieldPackRemovingEventArgs(fieldPack));

            if (m_selectedField != null && GetValuedFieldPack(m_selectedField) == fieldPack)
                SelectedField = null;
            if (fieldPack is TextboxFieldPack)
                ((TextboxFieldPack)fieldPack).DetachTextBox();

            m_fieldPacks.RemoveAt(index);
            RenumberFieldPacks();
            fieldPack.OwnerEditor = null;
            RecalcLayout();
        }

        public FieldPack GetFieldPack(int index)
        {
            if (index < 0 || index >= m_fieldPacks.Count)
                return null;
            return (FieldPack)m_fieldPacks[index];
        }

        /// <summary>Returns the pack with the given name, or null.</summary>
        public FieldPack GetFieldPack(string name)
        {
            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                if (fieldPack.Name == name)
                    return fieldPack;
            }
            return null;
        }

        private void RenumberFieldPacks()
        {
            for (int i = 0; i < m_fieldPacks.Count; i++)
                ((FieldPack)m_fieldPacks[i]).Index = i;
        }

        /// <summary>The pack shown for a pack: its EmptyFieldPack while a valued pack is null.</summary>
        private static FieldPack GetDisplayedFieldPack(FieldPack fieldPack)
        {
            if (fieldPack.IsValued && fieldPack.IsNull)
                return fieldPack.EmptyFieldPack;
            return fieldPack;
        }

        /// <summary>The pack whose value a field edits (the parent pack for a field of an EmptyFieldPack).</summary>
        private static FieldPack GetValuedFieldPack(Field field)
        {
            EmptyFieldPack empty = field.OwnerFieldPack as EmptyFieldPack;
            return empty != null ? empty.ParentFieldPack : field.OwnerFieldPack;
        }

        /// <summary>The selectable fields of the shown, visible and enabled packs, in order.</summary>
        private ArrayList GetSelectableFields()
        {
            ArrayList fields = new ArrayList();
            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                FieldPack shown = GetDisplayedFieldPack(fieldPack);
                if (!fieldPack.Visible || !fieldPack.Enabled || !shown.Enabled)
                    continue;
                foreach (Field field in shown)
                {
                    if (field.Selectable)
                        fields.Add(field);
                }
            }
            return fields;
        }

        private void UpdateExtremityButtons()
        {
            BeginUpdate();
            FieldPack previous = GetFieldPack(ExtremityButtonPack.FieldPackName);
            if (previous != null)
                RemoveFieldPack(previous.Index);
            if (m_dropDownButton != null)
            {
                m_dropDownButton.DropDown -= OnDropDownButtonDropDown;
                m_dropDownButton.CloseUp -= OnDropDownButtonCloseUp;
                m_dropDownButton = null;
            }

            if (m_showDropDown || m_showUpDown)
            {
                ExtremityButtonPack buttons = new ExtremityButtonPack();
                if (m_showUpDown)
                    buttons.AddField(new UpDownButtonField());
                if (m_showDropDown)
                {
                    m_dropDownButton = new DropDownButtonField();
                    m_dropDownButton.DropDown += OnDropDownButtonDropDown;
                    m_dropDownButton.CloseUp += OnDropDownButtonCloseUp;
                    buttons.AddField(m_dropDownButton);
                }
                InsertFieldPack(buttons, 0);
            }
            EndUpdate();
        }

        #endregion Field packs

        #region Notifications from packs and fields

        protected internal virtual void OnFieldAdded(FieldAddedEventArgs e)
        {
            if (FieldAdded != null)
                FieldAdded(this, e);
            RecalcLayout();
        }

        protected internal virtual void OnFieldsCleared(FieldPack fieldPack)
        {
            if (m_selectedField != null && (m_selectedField.OwnerFieldPack == null || m_selectedField.OwnerFieldPack == fieldPack))
                SelectedField = null;
            RecalcLayout();
        }

        /// <summary>Raises CheckboxChanged; returns true when a handler cancelled the change.</summary>
        protected internal virtual bool OnCheckboxChanged(CheckboxField field)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (CheckboxChanged != null)
                CheckboxChanged(field, e);
            Invalidate();
            return e.Cancel;
        }

        protected virtual void OnDropDown(DropDownEventArgs eventargs)
        {
            Invalidate();
            if (DropDown != null)
                DropDown(this, eventargs);
        }

        protected virtual void OnCloseUp(DropDownEventArgs eventargs)
        {
            Invalidate();
            if (CloseUp != null)
                CloseUp(this, eventargs);
        }

        private void OnDropDownButtonDropDown(object sender, DropDownEventArgs e)
        {
            OnDropDown(e);
        }

        private void OnDropDownButtonCloseUp(object sender, DropDownEventArgs e)
        {
            OnCloseUp(e);
        }

        /// <summary>Sets up the drop-down content before it is shown; the controls deriving from the editor fill it in.</summary>
        public virtual void InitDropDownContent(IDropDownContent content)
        {
        }

        #endregion Notifications from packs and fields

        #region Text and colors

        /// <summary>The texts of the visible valued packs, joined.</summary>
        public virtual string GetText()
        {
            string text = "";
            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                if (fieldPack.Visible && fieldPack.IsValued)
                    text += fieldPack.Text;
            }
            return text;
        }

        public Color GetForeColor()
        {
            return Enabled ? ForeColor : DisabledForeColor;
        }

        #endregion Text and colors

        #region Selection

        /// <summary>Selects the first field that can be selected, or nothing.</summary>
        public void SelectFirstEditableField()
        {
            ArrayList fields = GetSelectableFields();
            SelectedField = fields.Count > 0 ? (Field)fields[0] : null;
        }

        /// <summary>Selects the selectable field after (or before) the selected one; false when there is none.</summary>
        private bool SelectNextField(bool forward)
        {
            ArrayList fields = GetSelectableFields();
            int index = fields.IndexOf(m_selectedField) + (forward ? 1 : -1);
            if (m_selectedField == null || !fields.Contains(m_selectedField))
                index = forward ? 0 : fields.Count - 1;
            if (index < 0 || index >= fields.Count)
                return false;
            SelectedField = (Field)fields[index];
            return true;
        }

        /// <summary>The first selectable field of the next (or previous) pack, when the selected pack lets Tab move on.</summary>
        private Field GetTabTarget(bool forward)
        {
            if (m_selectedField == null || !GetValuedFieldPack(m_selectedField).Tabable)
                return null;
            int start = GetValuedFieldPack(m_selectedField).Index;
            for (int i = start + (forward ? 1 : -1); i >= 0 && i < m_fieldPacks.Count; i += forward ? 1 : -1)
            {
                FieldPack fieldPack = (FieldPack)m_fieldPacks[i];
                FieldPack shown = GetDisplayedFieldPack(fieldPack);
                if (!fieldPack.Visible || !fieldPack.Enabled || !shown.Enabled)
                    continue;
                foreach (Field field in shown)
                {
                    if (field.Selectable)
                        return field;
                }
            }
            return null;
        }

        /// <summary>Selects the first field again when the selected one is no longer shown.</summary>
        private void CheckSelection()
        {
            if (m_selectedField == null || !GetSelectableFields().Contains(m_selectedField))
                SelectFirstEditableField();
        }

        /// <summary>
        /// A null pack gets back its previous value when the user starts editing it, and its first field is
        /// selected. Returns false when the pack has no previous value.
        /// </summary>
        private bool RestoreFromEmpty(EmptyFieldPack empty)
        {
            FieldPack parent = empty.ParentFieldPack;
            if (parent == null || !parent.Enabled || parent.PreviousValue == null)
                return false;
            parent.Value = parent.PreviousValue;
            if (parent.IsNull)
                return false;
            foreach (Field field in parent)
            {
                if (field.Selectable)
                {
                    SelectedField = field;
                    break;
                }
            }
            return true;
        }

        #endregion Selection

        #region Layout

        public void BeginUpdate()
        {
            m_updateLevel++;
        }

        public void EndUpdate()
        {
            if (m_updateLevel > 0)
                m_updateLevel--;
            if (m_updateLevel == 0)
                RecalcLayout();
        }

        /// <summary>Lays the fields out again (at once when a handle exists, else at the next paint) and repaints.</summary>
        public void RecalcLayout()
        {
            m_layoutDirty = true;
            if (m_updateLevel > 0 || !IsHandleCreated)
                return;
            using (Graphics graphics = CreateGraphics())
            {
                RepositionFields(graphics);
            }
            Invalidate();
        }

        /// <summary>
        /// Places every pack: the anchored ones from the right edge, the others from the left edge shifted by the
        /// horizontal scroll.
        /// </summary>
        public void RepositionFields(Graphics graphics)
        {
            m_layoutDirty = false;
            int height = ClientSize.Height;
            int right = ClientSize.Width - BorderWidth;
            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                if (!fieldPack.Visible || !fieldPack.Anchored)
                    continue;
                FieldPack shown = GetDisplayedFieldPack(fieldPack);
                shown.RepositionFields(graphics, new Rectangle(0, 0, right, height));
                int width = shown.CurrentlyDisplayedAtRect.Width;
                shown.RepositionFields(graphics, new Rectangle(right - width, 0, width, height));
                right -= width + fieldPack.SeparatorWidth;
            }
            m_rightLimit = right;

            int x = BorderWidth - m_scrollX;
            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                if (!fieldPack.Visible || fieldPack.Anchored)
                    continue;
                FieldPack shown = GetDisplayedFieldPack(fieldPack);
                shown.RepositionFields(graphics, new Rectangle(x, 0, Math.Max(0, right - x), height));
                x = shown.CurrentlyDisplayedAtRect.Right + fieldPack.SeparatorWidth;
                if (shown is TextboxFieldPack)
                    ((TextboxFieldPack)shown).ApplyLayout();
            }
        }

        /// <summary>Scrolls horizontally so that the selected field is within the visible part.</summary>
        public void CalculateHorizontalOffset()
        {
            if (m_selectedField == null || m_layoutDirty || m_selectedField.OwnerFieldPack == null ||
                m_selectedField.OwnerFieldPack.Anchored)
                return;

            Rectangle rect = m_selectedField.CurrentlyDisplayedAtRect;
            int scroll = m_scrollX;
            if (rect.Right > m_rightLimit)
                scroll += rect.Right - m_rightLimit;
            if (rect.Left - (scroll - m_scrollX) < BorderWidth)
                scroll -= BorderWidth - (rect.Left - (scroll - m_scrollX));
            scroll = Math.Max(0, scroll);
            if (scroll != m_scrollX)
            {
                m_scrollX = scroll;
                RecalcLayout();
            }
        }

        /// <summary>Mirrors a rectangle in right-to-left layout.</summary>
        public Rectangle GetAdjustedRect(Rectangle rect)
        {
            if (IsRightToLeft)
                return new Rectangle(ClientSize.Width - rect.Right, rect.Top, rect.Width, rect.Height);
            return rect;
        }

        /// <summary>
        /// Client rectangle where a layout rectangle is painted. The horizontal scroll is part of the layout, so
        /// only the right-to-left mirroring applies.
        /// </summary>
        public Rectangle GetClientRectangleWithScrolling(Rectangle rect)
        {
            return GetAdjustedRect(rect);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RecalcLayout();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RecalcLayout();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RecalcLayout();
        }

        #endregion Layout

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            if (m_layoutDirty)
                RepositionFields(graphics);

            using (Brush brush = new SolidBrush(DrawManager.GetEditorBackColor()))
            {
                graphics.FillRectangle(brush, ClientRectangle);
            }

            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                if (fieldPack.Visible && !fieldPack.Anchored)
                    GetDisplayedFieldPack(fieldPack).Draw(graphics);
            }
            foreach (FieldPack fieldPack in m_fieldPacks)
            {
                if (fieldPack.Visible && fieldPack.Anchored)
                    GetDisplayedFieldPack(fieldPack).Draw(graphics);
            }

            if (m_borderStyle == BorderStyle.Fixed3D)
                ControlPaint.DrawBorder3D(graphics, ClientRectangle, Border3DStyle.Sunken);
            else if (m_borderStyle == BorderStyle.FixedSingle)
                ControlPaint.DrawBorder(graphics, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);

            base.OnPaint(e);
        }

        /// <summary>Draws the drop-down button in a rectangle.</summary>
        public void DrawDropDownButton(Graphics graphics, Rectangle rect, bool pressed, bool hot, bool editorEnabled, bool packEnabled)
        {
            ButtonState state = ButtonState.Normal;
            if (!editorEnabled || !packEnabled)
                state = ButtonState.Inactive;
            else if (pressed && hot)
                state = ButtonState.Pushed;
            ControlPaint.DrawComboButton(graphics, rect, state);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            RecalcLayout();
        }

        #endregion Painting

        #region Keyboard

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.Delete:
                case Keys.Back:
                case Keys.F4:
                    return true;
                case Keys.Tab:
                    if ((keyData & (Keys.Control | Keys.Alt)) == 0)
                        return GetTabTarget((keyData & Keys.Shift) == 0) != null;
                    break;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;

            m_jumpedOnEdition = false;

            if (m_dropDownButton != null && (e.KeyCode == Keys.F4 || (e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt)))
            {
                m_dropDownButton.OnKeyDown(e);
                e.Handled = true;
                return;
            }

            CheckSelection();
            Field field = m_selectedField;
            if (field == null)
                return;

            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                    SelectNextField((e.KeyCode == Keys.Right) != IsRightToLeft);
                    e.Handled = true;
                    return;
                case Keys.Tab:
                    Field target = GetTabTarget(!e.Shift);
                    if (target != null)
                    {
                        SelectedField = target;
                        e.Handled = true;
                    }
                    return;
                case Keys.Delete:
                case Keys.Back:
                    FieldPack valued = GetValuedFieldPack(field);
                    if (valued.Enabled && (e.KeyCode == Keys.Delete ? valued.AcceptsDeleteKey : valued.AcceptsBackSpaceKey))
                    {
                        field.EditionInProgress = false;
                        valued.Value = null;
                        CheckSelection();
                    }
                    e.Handled = true;
                    return;
            }

            EmptyFieldPack empty = field.OwnerFieldPack as EmptyFieldPack;
            if (empty != null)
            {
                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    RestoreFromEmpty(empty);
                    e.Handled = true;
                }
                return;
            }

            if (field.OwnerFieldPack.Enabled)
            {
                field.OwnerFieldPack.OnKeyDown(e);
                Invalidate();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar))
                return;

            bool jumped = m_jumpedOnEdition;
            m_jumpedOnEdition = false;
            CheckSelection();
            Field field = m_selectedField;
            if (field == null)
                return;
            e.Handled = true;

            EmptyFieldPack empty = field.OwnerFieldPack as EmptyFieldPack;
            if (empty != null)
            {
                if (!RestoreFromEmpty(empty))
                    return;
                field = m_selectedField;
            }

            FieldPack fieldPack = field.OwnerFieldPack;
            if (!fieldPack.Enabled || field.ReadOnly || !field.Typeable)
                return;

            if (field.IsValidChar(e.KeyChar))
            {
                bool outOfEdition;
                field.OnKeyPress(e, out outOfEdition);
                if (outOfEdition && m_jumpToNextFieldOnEdition && field.OwnerFieldPack == fieldPack)
                    m_jumpedOnEdition = SelectNextField(true);
            }
            else if (field is IEnumeratedField)
            {
                SelectEnumeratedValue((IEnumeratedField)field, e.KeyChar);
            }
            else if (!jumped && IsSeparatorAfter(field, e.KeyChar))
            {
                // A typed separator ends the field and moves to the field after the separator.
                field.EditionInProgress = false;
                SelectNextField(true);
            }
            Invalidate();
        }

        /// <summary>Whether the field is followed in its pack by a constant text starting with the character.</summary>
        private static bool IsSeparatorAfter(Field field, char c)
        {
            Field next = field.OwnerFieldPack.GetField(field.Index + 1);
            return next is StaticField && next.Text.Length > 0 && next.Text[0] == c;
        }

        /// <summary>Selects the next value of an enumerated field that starts with the typed letter.</summary>
        private static void SelectEnumeratedValue(IEnumeratedField field, char c)
        {
            string[] values = field.GetValues();
            string current = ((Field)field).Text;
            int start = Array.IndexOf(values, current);
            for (int i = 1; i <= values.Length; i++)
            {
                string value = values[(start + i + values.Length) % values.Length];
                if (value.Length > 0 && char.ToUpperInvariant(value[0]) == char.ToUpperInvariant(c))
                {
                    field.SetEnumeratedValue(value);
                    return;
                }
            }
        }

        #endregion Keyboard

        #region Mouse and focus

        /// <summary>The field shown at a client point, or null.</summary>
        private Field HitTest(Point point)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (FieldPack fieldPack in m_fieldPacks)
                {
                    if (!fieldPack.Visible || fieldPack.Anchored != (pass == 0))
                        continue;
                    foreach (Field field in GetDisplayedFieldPack(fieldPack))
                    {
                        Rectangle rect = GetAdjustedRect(field.CurrentlyDisplayedAtRect);
                        if (rect.Width > 0 && point.X >= rect.Left && point.X < rect.Right)
                            return field;
                    }
                }
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Focused && CanFocus)
                Focus();

            Field field = HitTest(e.Location);
            m_mouseDownField = field;
            if (field == null)
                return;
            if (field.Selectable && field.OwnerFieldPack.Enabled && e.Button == MouseButtons.Left)
                SelectedField = field;
            field.OnMouseDown(e);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Field field = m_mouseDownField ?? HitTest(e.Location);
            m_mouseDownField = null;
            if (field != null)
                field.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Field field = HitTest(e.Location);
            if (field != m_hotField)
            {
                if (m_hotField != null)
                    m_hotField.OnMouseLeave(EventArgs.Empty);
                m_hotField = field;
                if (m_hotField != null)
                    m_hotField.OnMouseEnter(EventArgs.Empty);
            }
            if (field != null)
                field.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (m_hotField != null)
                m_hotField.OnMouseLeave(e);
            m_hotField = null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Field field = m_selectedField;
            if (field != null && !(field.OwnerFieldPack is EmptyFieldPack) && field.OwnerFieldPack.Enabled && !field.ReadOnly)
            {
                field.OwnerFieldPack.OnMouseWheel(e);
                Invalidate();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            CheckSelection();
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        #endregion Mouse and focus

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SelectedField = null;
                foreach (FieldPack fieldPack in m_fieldPacks)
                    fieldPack.Dispose();
                m_fieldPacks.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
