using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using RenbeTra.SmartFieldPackEditor;
using System.Drawing.Design;
using System.Drawing;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Abstract class from which all field pack class inherit.
    /// </summary>
    [ToolboxItem(false)]
    public class FieldPack : Component, IEnumerable, IBindableComponent
    {
        /// <summary>
        /// Delegate for the FontChanged event
        /// </summary>
        public delegate void FontChangedEventHandler(object sender, EventArgs e);

        #region Private member variables

        private string                  mName                                   = "";
        private bool                    mAcceptsDeleteKey                       = false;
        private bool                    mAcceptsBackSpaceKey                    = false;
        private bool                    mVisible                                = true;
        private bool                    mIsValued                               = true;
        private bool                    mIsNull                                 = true;
        private bool                    mTabable                                = true;
        private string                  mNullString                             = "";
        private ArrayList              mFields                                 = new ArrayList();
        private bool                    mFixedWidth                             = true;
        private bool                    mEnabled                                = true;
        private bool                    mRealTimeChange                         = true;
        private int                     mFieldSeparatorWidth                    = 10;
        private int                     mGroupSeparatorWidth                    = 1;
        private FieldPackEditor         mOwnerEditor                            = null;
        private Rectangle               mCurrentlyDisplayedAtRect               = Rectangle.Empty;
        private EmptyFieldPack          mEmptyFieldPack                         = null;
        private ControlBindingsCollection mDataBindings                         = null;
        private BindingContext          mBindingContext                         = null;
        private Color                   mForeColor                              = Color.Empty; // El campo tendrá el color definido por su control.
        private Color                   mBackColor                              = Color.Empty; // El campo tendrá el color definido por su control.
        private Font                    mFont                                   = null;
        private bool                    mCanBeEditedWithDropDown                = false;
        private bool                    mInEditionWithDropDown                  = false;
        private int                     mIndex                                  = 0;
        private int                     mValueSetNestingLevel                   = 0;
        private int                     mUpdateFieldsNestingLevel               = 0;
        private object                  mMinvalue                               = null;
        private object                  mMaxValue                               = null;

        #endregion Private member variables

        #region Constructor / destructor

        public FieldPack()
        {
        }

        #endregion Constructor / destructor

        /// <summary>
        /// To set up a "name" to this Field Pack, so that it may be accessible by this name.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        /// <summary>
        /// True to allow delete key.
        /// </summary>
        public bool AcceptsDeleteKey
        {
            get { return this.mAcceptsDeleteKey; }
            set { this.mAcceptsDeleteKey = value; }
        }
        /// <summary>
        /// True to allow back space key.
        /// </summary>
        public bool AcceptsBackSpaceKey
        {
            get { return this.mAcceptsBackSpaceKey; }
            set { this.mAcceptsBackSpaceKey = value; }
        }
        /// <summary>
        /// CultureInfo will be defined by the owner FieldPackEditor.
        /// </summary>
        public virtual System.Globalization.CultureInfo CultureInfo
        {
            get 
            { 
                if (this.OwnerEditor == null)
                {
                    // A clone is returned when there is no owner, so callers cannot change the
                    // thread's current culture through it.
                    return (System.Globalization.CultureInfo )System.Globalization.CultureInfo.CurrentCulture.Clone();
                }
                return this.OwnerEditor.CultureInfo; 
            }
        }

        /// <summary>
        /// The index represents the position of this FieldPack inside the container FieldPackEditor.
        /// </summary>
        public int Index
        {
            get { return mIndex; }
            internal set { mIndex = value; }
        }

        ///<summary>
        /// By default, every FieldPack is anchored to the left of the editor control.
        /// Set this property with true to anchor it to the right instead.
        ///</summary>
        public virtual bool Anchored
        {
            get { return mAnchored; }
            // The assigned value is stored as given, so this property can be switched on and off.
            set { mAnchored = value; }
        }
        bool mAnchored                              = false;


        /// <summary>
        /// The FieldPackEditor that owns this FieldPack.
        /// </summary>
        public virtual FieldPackEditor OwnerEditor
        {
            get 
            {
                return this.mOwnerEditor;
            }
            set 
            {
                // The old editor's FontChanged is unhooked before replacement, so a pack moved
                // between editors does not keep getting font events from the first one.
                if (this.mOwnerEditor != null)
                {
                    this.mOwnerEditor.FontChanged -= OnRefreshUIAppearance;
                }

                this.mOwnerEditor = value;
                // The shared EmptyField is pointed back at this pack on every owner change, even
                // when the new owner is null.
                this.EmptyField.OwnerFieldPack = this;

                if (this.mOwnerEditor != null)
                {
                    this.mOwnerEditor.FontChanged += OnRefreshUIAppearance;
                }
            }
        }

        /// <summary>
        /// True to have it visible in the editor window.
        /// </summary>
        public bool Visible
        {
            get { return this.mVisible; }
            set { this.mVisible = value; }
        }
        /// <summary>
        /// True by default. If the editor is not in edition, the "mask" of this Field Pack is displayed.
        /// <br>Set the property False to indicate thisOrigen end-user that thisOrigen Field Pack can
        /// not be edited. Obviously it is then conceivable to display it with another BackColor...</br>
        /// </summary>
        public bool IsValued
        {
            get { return this.mIsValued; }
            set { this.mIsValued = value; }
        }
        /// <summary>
        /// Defines if this Field Pack is currently empty or not.
        /// </summary>
        public bool IsNull
        {
            get { return this.mIsNull; }
            set { this.mIsNull = value;}
        }
        /// <summary>
        /// The Tab key acts by default on the Next Field Pack. Forcing this variable to False thwarts
        /// it. This attribute is internally managed for fixed length Dates and/or times.
        /// </summary>
        public virtual bool Tabable
        {
            get { return this.mTabable;		}
            // The assigned value is stored as given, so false can be set through this property.
            set { this.mTabable = value;		}
        }
        /// <summary>
        /// Fires this event when the NullString property is changed.
        /// </summary>
        public event EventHandler NullStringChanged          = null;
        /// <summary>
        /// If you force the Null State of a Field Pack, the default value "------" may not fit
        /// you. Redefine it thenOrigen.
        /// </summary>
        public string NullString
        {
            get { return this.mNullString; }
            set 
            { 
                this.mNullString = value; 
                if (this.mEmptyFieldPack != null)
                {
                    this.ResetEmptyFieldPack();
                }

                // The event fires on every assignment, even when the text is unchanged.
                if (this.NullStringChanged != null) // Warn everyone that Null value has changed.
                {
                    this.NullStringChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Indicates if this FieldPack can be edited in a popup window that will be displayed when user double-clicks the mouse
        /// on it.
        /// </summary>
        public bool CanBeEditedWithDropDown
        {
            get { return this.mCanBeEditedWithDropDown; }
            set { this.mCanBeEditedWithDropDown = value; }
        }
        /// <summary>
        /// Indicates if the InEdition process was started with (or for) the DropDown mechanism.
        /// </summary>
        public bool InEditionWithDropDown
        {
            get { return this.mInEditionWithDropDown; }
            set { this.mInEditionWithDropDown = value; }
        }
        /// <summary>
        /// Clears the EmptyFieldPack so it will get recreated next time the user will need it.
        /// </summary>
        protected void ResetEmptyFieldPack()
        {
            this.mEmptyFieldPack = null;
        }
        /// <summary>
        /// EmptyFieldPack lazy constructor that calls the OnCreateEmptyFieldPack
        /// in order to create the EmptyFieldPack real instance the first time
        /// it is needed. This way, we avoid pre-creating an EmptyFieldPack instance
        /// for each NullString value that the user will want to use (the default ones,
        /// the new ones he defines, etc.).
        /// </summary>
        public EmptyFieldPack EmptyFieldPack
        {
            get 
            { 
                if (this.mEmptyFieldPack == null) // It does not exist anymore.
                {
                    // A new placeholder is built from the current NullString. The NullString
                    // setter drops the cached one so that the next read picks up the new text.
                    this.mEmptyFieldPack = new EmptyFieldPack(this, this.NullString);
                    // The placeholder takes the owner that is current when it is created. It is
                    // not updated if OwnerEditor changes later, unless NullString is set again.
                    this.mEmptyFieldPack.OwnerEditor = this.OwnerEditor;
                }
                return this.mEmptyFieldPack;
            }
        }


        /// <summary>
        /// Add a new field at the end of the Field Pack.
        /// </summary>
        /// <param name="field">The Field to add</param>
        public void AddField(Field field)
        {
            // ArrayList.Add returns the new position, which becomes the field's Index.
            field.Index = this.mFields.Add(field);
            field.OwnerFieldPack = this;

            // Each handler attached here is detached again in ClearFields and RemoveField. Adding
            // the same field twice attaches the handlers twice.
            field.DataBindings.CollectionChanged += OndataBindingsCollectionChanged;
            field.ValueChanged += OnFieldValueChanged;

            if (this.OwnerEditor != null)
            {
                this.OwnerEditor.OnFieldAdded(new FieldAddedEventArgs(field));
            }
        }

        /// <summary>
        /// Insert a new Field at a specified position.
        /// </summary>
        /// <param name="field">The Field to insert.</param>
        /// <param name="index">The insertion position.</param>
        public void InsertField(Field field, int index)
        {
            // Fields after the insertion point shift up by one, but their Index values are not
            // renumbered here.
            this.mFields.Insert(index, field);
            field.Index = index;
            field.OwnerFieldPack = this;

            field.DataBindings.CollectionChanged += OndataBindingsCollectionChanged;
            field.ValueChanged += OnFieldValueChanged;

            if (this.OwnerEditor != null)
            {
                this.OwnerEditor.OnFieldAdded(new FieldAddedEventArgs(field));
            }
        }

        /// <summary>
        /// Recomputes the pack's value from a field's new value, unless the change came from this
        /// pack's own Value setter or from UpdateFields.
        /// </summary>
        protected virtual void OnFieldValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Do nothing when the changes are initiated from the data-bound FieldPack properties.
            // Otherwise it causes infinite recurtion in UpdateDataBoundFieldPackProperty method which 
            // calls the property setter (propagating changes to the data-bound property).
            // That will trigger the FieldPack.OnFieldValueChanged once again in the recurtion loop and so on.
            if (this.IsInsideValueSet)
            {
                return;
            }

            // Do nothing when Fields are being recalculated as a result of the FieldPack property being set.
            // Otherwise it causes the focused field to lose focus due to unexpected update.
            if (this.IsInsideUpdateFields)
            {
                return;
            }

            // The sender is expected to be a Field. Any other sender throws here when its Value is
            // read.
            this.ComputeAndSetValueFromField(sender as Field, (sender as Field).Value);
        }

        /// <summary>
        /// This method contains the algorithm to compute the FieldPack Value based on the value typed in one of its Fields.
        /// </summary>
        /// <param name="editedField"></param>
        /// <param name="value"></param>
        /// <returns>
        /// False if the field or property value were not changed (Computed result was undefined). 
        /// True means that if this FieldPack has any data-bindings, property value have to be propagated to the data source.
        /// </returns>
        public virtual bool ComputeAndSetValueFromField(Field editedField, object value)
        {
            // Values are compared with Equals, so a boxed value equal to the current one causes no
            // set and no events. A null to null change also counts as unchanged.
            if ((this.Value != null && !this.Value.Equals(value)) || (this.Value == null && value != null)) // They are different.
            {               
                this.Value = value;
                return true;
            }
            return false;
        }

        void OndataBindingsCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
        }

        /// <summary>
        /// Receives the key down messages. From here we can decide if the message
        /// is for the Field itself (and its child fields will receive it).
        /// But we also can, instead, process a transversal KeyDown and send this
        /// message to child fields that are not necessarily child of the Selected
        /// Field but may be located in other parts of the FieldPack (like a Date for instance).
        /// </summary>
        /// <param name="e">Arguments to pass to fields.</param>
        /// <remarks> 
        /// By default (if a FieldPack does not overrunOrigen this method), we decide to let the message
        /// on its way to the Selected Field.
        /// </remarks>
        public virtual void OnKeyDown(KeyEventArgs e)
        {
            // Home ends typing in the selected field. Ctrl+Home goes to GoHome, and plain Home
            // still goes on to the field.
            if(e.KeyCode == Keys.Home)
            {
                // This requires an owner editor with a selected field. Keys sent to an unowned
                // pack throw.
                this.OwnerEditor.SelectedField.EditionInProgress = false;
                if(e.Modifiers == Keys.Control )
                {
                    this.GoHome();
                    return;
                }
            }
            else if( (e.KeyCode == Keys.End) && (e.Modifiers == Keys.Control) )
            {
                // no explosion !
                return;
            }
            this.OwnerEditor.SelectedField.OnKeyDown(e);
        }

        /// <summary>
        /// Receives the mouse wheel messages. From here we can decide if the message
        /// is for the Field itself (and its child fields will receive it).
        /// But we also can, instead, process a transversal KeyDown and send this
        /// message to child fields that are not necessarily child of the Selected
        /// Field but may be located in other parts of the FieldPack (like a Date for instance).
        /// </summary>
        /// <param name="e">Arguments to pass to fields.</param>
        /// <remarks> 
        /// By default (if a FieldPack does not overrunOrigen this method), we decide to let the message
        /// on its way to the Selected Field.
        /// </remarks>
        public virtual void OnMouseWheel(MouseEventArgs e)
        {
            this.OwnerEditor.SelectedField.OnMouseWheel(e);
        }

        /// <summary>
        /// Clear the Fields array.
        /// </summary>
        protected void ClearFields()
        {
            foreach(Field field in this.mFields)
            {
                field.DataBindings.CollectionChanged -= OndataBindingsCollectionChanged;
                field.ValueChanged -= OnFieldValueChanged;

                field.OwnerFieldPack = null;
            }
            this.mFields.Clear();

            // The editor is notified only after every field has been detached and the list
            // emptied.
            if (this.OwnerEditor != null)
            {
                OwnerEditor.OnFieldsCleared(this);
            }
        }
        /// <summary>
        /// Returns the count of Field composing this FieldPack.
        /// </summary>
        public int Count
        {
            get { return this.mFields.Count; }
        }
        /// <summary>
        /// Returns a pointer to the Field having the Index passed.
        /// </summary>
        /// <returns> Returns the specified Field instance, or EmptyField if index is out of limits.</returns>
        /// <param name="index">Index of the Field we want to retrieve.</param>
        public Field GetField(int index)
        {
            // Out-of-range indexes, including -1 from GetFieldIndex, return the shared EmptyField
            // instead of throwing, so callers never get null.
            if((index < 0) || (index >= this.mFields.Count))
            {
                return this.EmptyField;
            }
            return (Field)this.mFields[index];
        }
        /// <summary>
        /// Returns a pointer to the Field having the name fieldName.
        /// <br>If several fields use the same name, the first faund is returned.</br>
        /// </summary>
        /// <returns>The Field found (EmptyField if no Field found-- never null).</returns>
        /// <param name="fieldName">Name of the Field to retrieve.</param>
        public Field GetField(string fieldName)
        {
            foreach(Field field in this.mFields)
            {
                if(field.Name == fieldName)
                {
                    return field;
                }
            }
            return this.EmptyField;
        }
        /// <summary>
        /// Returns the index of the field (in a FieldPack) having the name passed as argument.
        /// </summary>
        /// <param name="fieldName">The name of the field we are looking for (in this FieldPack).</param>
        /// <returns>-1 if not any field with the name we look for is present in this instance,
        /// else returns the Index of the field.</returns>
        public int GetFieldIndex(string fieldName)
        {
            int FieldIndex = -1;
            for(int i = 0;i < this.mFields.Count;i++)
            {
                Field field = (Field)this.mFields[i];
                if(field.Name == fieldName)
                {
                    FieldIndex = i;
                    break;
                }
            }
            return FieldIndex;
        }

        /// <summary>
        /// Delete the Field at Index passed.
        /// </summary>
        /// <param name="index">Index of the Field to delete</param>
        public void RemoveField(int index)
        {
            // Only the upper bound is checked. A negative index reaches RemoveAt and throws
            // ArgumentOutOfRangeException.
            if(index < this.mFields.Count)
            {
                Field field = this.mFields[index] as Field;
                if(field != null)
                {
                    field.DataBindings.CollectionChanged -= OndataBindingsCollectionChanged;
                    field.ValueChanged -= OnFieldValueChanged;

                    field.OwnerFieldPack = null;
                }
                // Later fields move down one position, but their Index values are left as they
                // were.
                this.mFields.RemoveAt(index);
            }
        }

        #region IBindableComponent Members

        /// <summary>
        /// Simple properties may be easely associated to a DataSource or Control (in the form).
        /// </summary>
        public ControlBindingsCollection DataBindings
        {
            get 
            {
                if (this.mDataBindings == null)
                {
                    this.mDataBindings = new ControlBindingsCollection(this);
                }
                return this.mDataBindings;
            }
        }

        /// <summary>
        /// Complex properties may be easely associated to a DataSource or Control (in the form).
        /// </summary>
        public BindingContext BindingContext
        {
            get 
            {
                if (this.mBindingContext == null)
                {
                    this.mBindingContext = new BindingContext();
                }
                return this.mBindingContext; 
            }
            // The setter ignores its value. The getter always returns this pack's own lazily
            // created context.
            set { ; } // no real impact, but passes the designer's serialization code...
        }

        #endregion IBindableComponent Members

        #region Private implementation

        /// <summary>
        /// This event may be fired by Field Packs that are at the root of some Data-Binding.
        /// The Field Pack that receives this event can cancel it if the current state is not
        /// acceptable to it. For instance, the Data Time Field Pack will not allow to go to a
        /// next property (month -> day) if the user has typed a month that does not = 28 days or more.
        /// The proper Data-Binding will act upon the e.Cancel value to change or not its currently
        /// displayed property value.
        /// If not cancelled, the DataBindingsUpdateed event will be fired ("de facto" ...) by the
        /// Field Pack that derived this abstract class.
        /// </summary>
        public event CancelEventHandler Validating = null;

        /// <summary>
        /// Fires the validating event, parctically.
        /// </summary>
        /// <param name="e">A CancelEventArgs initialized to false. If a field pack cancels this event, all the form will
        /// consider the current state is not acceptable to it. The user-locked requested action will not be undertaken.</param>
        internal void RaiseValidating(CancelEventArgs e)
        {
            // Let each underlying Field do the verifications it has to do for him.
            foreach (Field field in this.mFields)
            {
                field.RaiseValidating(e);
            }
            // Then fire the event for finite tune by the user. The last state returned
            // as to be taken into account, so the user may reset it to true after the
            // FielsPack has been considered explicitly cancelled bu all the precedents OnValidating..
            if (this.Validating != null)
            {
                this.Validating(this, e);
            }
        }

        /// <summary>
        /// This event can be thrown by Field Packs that are at the root of DataBinding Processes.
        /// If this event is not used by the End-User (the form), then the data-binding works just like the
        /// Validating event (fired by controls to a form).
        /// </summary>
        public event EventHandler ValueChanged = null;

        public event EventHandler DataBindingsUpdated = null;

        /// <summary>
        /// Sets a flag that marks the beginning of Value setting.
        /// </summary>
        protected void BeginValueSet()
        {
            // Only the outermost Value set saves PreviousValue, so nested sets keep the value from
            // before the whole change. A null current value leaves the old PreviousValue in place.
            if (this.mValueSetNestingLevel == 0)
            {
                // Store the current property value (before setting the new one).
                if (this.Value != null)
                {
                    this.PreviousValue = this.Value;
                }
            }
            this.mValueSetNestingLevel++;
        }

        /// <summary>
        /// Resets the flag that marks the beginning of Value setting.
        /// </summary>
        protected void EndValueSet()
        {
            this.mValueSetNestingLevel--;
        }
        /// <summary>
        /// Returns true if a Value setting is in-progress.
        /// </summary>
        protected bool IsInsideValueSet
        {
            get { return this.mValueSetNestingLevel > 0; }
        }
        /// <summary>
        /// In the OnValueChanged handler, (denoted "sender" object), the previous value
        /// may be retrieved from this property (and not from the Value property of the
        /// fieldpack, if any ...).
        /// </summary>
        public object PreviousValue
        {
            get { return this.pPreviousValue; }
            set { this.pPreviousValue = value; }
        }
        /// <summary>
        /// The value of this FieldPack. The base implementation holds no value and returns null;
        /// setting it refreshes the editor and fires the change events.
        /// </summary>
        [Bindable(true)]
        public virtual object Value
        {
            get { return null; }
            set
            {
                // Value changes are counted as nested so that OnFieldValueChanged ignores field
                // events raised while this setter runs. Without the count, binding updates would
                // feed back into Value without end. BeginValueSet must be matched by the
                // EndValueSet at the end of the setter.
                this.BeginValueSet();

                if (this.OwnerEditor != null)
                {
                    // The horizontal offset is recomputed before the layout, and the layout before
                    // the redraw, so the repaint uses the new text widths.
                    this.OwnerEditor.CalculateHorizontalOffset();
                    this.OwnerEditor.RecalcLayout();
                    // RDW_INVALIDATE | RDW_UPDATENOW
                    Win32Calls.RedrawWindow(this.OwnerEditor.Handle,
                                                        IntPtr.Zero, IntPtr.Zero,
                                                        0x0001 | Win32Calls.RDW_UPDATENOW);
                    
                    Field selectedField = this.OwnerEditor.SelectedField;
                    // Once the pack holds a value, a field must be selected. Once it becomes null,
                    // selection moves from its own real fields to the first field of the empty
                    // placeholder pack.
                    if (this.IsNull == false)
                    {
                        if (selectedField == null)
                        {
                            this.OwnerEditor.SelectFirstEditableField();
                        }
                    }
                    else
                    {
                        if (selectedField != null)
                        {
                            if (selectedField.OwnerFieldPack == this)
                            {
                                // The EmptyFieldPack getter creates the pack when it is absent, so
                                // this condition always holds and the else branch is not reached.
                                if (selectedField.OwnerFieldPack.EmptyFieldPack != null)
                                {
                                    Field emptyField = selectedField.OwnerFieldPack.EmptyFieldPack.GetField(0);
                                    this.OwnerEditor.SelectedField = emptyField;
                                }
                                else
                                {
                                    this.OwnerEditor.SelectFirstEditableField();
                                }
                            }
                        }
                    }
                }

                // Handlers of both events run while the nesting level is still raised, so any
                // field changes they cause are not fed back into Value.
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, EventArgs.Empty);
                }
                if (this.DataBindingsUpdated != null)
                {
                    this.DataBindingsUpdated(this, EventArgs.Empty);
                }
                // If a handler or a layout call throws, this line is skipped and the nesting level
                // stays raised. Field changes would then be ignored from that point on.
                this.EndValueSet();
            }
        }

        /// <summary>
        /// Fired by the FieldPack when its MinValue property is changed.
        /// </summary>
        public event EventHandler MinValueChanged           = null;
        /// <summary>
        /// MinValue is the minimum valid value of this FieldPack. When user changes the value of the FieldPack
        /// the new value will reamain in the boudaries (never exceed any of the limits).
        /// </summary>
        public virtual object MinValue
        {
            get { return mMinvalue; }
            set
            {
                mMinvalue = value;
                if (this.MinValueChanged != null)
                {
                    this.MinValueChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Fired by the FieldPack, when its MaxValue property is changed.
        /// </summary>
        public event EventHandler MaxValueChanged           = null;
        /// <summary>
        /// MaxValue is the maximum valid value of this FieldPack. When user changes the value of the FieldPack
        /// the new value will reamain in the boudaries (never exceed any of the limits).
        /// </summary>
        public virtual object MaxValue
        {
            get { return this.mMaxValue; }
            set
            {
                this.mMaxValue = value;
                if (this.MaxValueChanged != null)
                {
                    this.MaxValueChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Returns the FieldPack text used to display it on the editor surface when not in edition.
        /// <br>This property is visible in the designer (developer) to let him see immediately the result
        /// of its set changes. </br>
        /// </summary>
        public virtual string Text
        {
            get
            {
                if(this.IsNull)
                {
                    // A null pack shows NullString instead of its field texts.
                    return this.NullString;
                }
                string txt = "";
                for(int i = 0;i < this.Count;i++)
                {
                    Field @field = this.GetField(i);
                    // Field texts are joined with nothing between them. Separators exist only as
                    // pixel gaps in the layout.
                    txt += @field.Text;
                }
                return txt;
            }
        }

        protected virtual void UpdateFields() { }

        protected void BeginUpdateFields()
        {
            this.mUpdateFieldsNestingLevel++;
        }

        protected void EndUpdateFields()
        {
            this.mUpdateFieldsNestingLevel--;
        }
        /// <summary>
        /// Returns true if we are in the process of update fields. This value is used to prevent infinite loops checking in the
        /// <see cref="FieldPack.OnFieldValueChanged(object, ValueChangedEventArgs)"/> method. Indeed, updating the Field's Value property triggers
        /// the event handler, which for the data-bound FieldPacks leads to forever loop (as it updates the data-bound FieldPack Value which in turn 
        /// updates its Fields and receives notification etc...).
        /// </summary>
        protected bool IsInsideUpdateFields
        {
            get { return this.mUpdateFieldsNestingLevel > 0; }
        }

        /// <summary>
        /// Some FieldPack have the property FixedWidth by default set to True. We can change append changes to thoose FieldPacks.
        /// </summary>
        public event EventHandler FixedWidthChanged         = null;
        /// <summary>
        /// Through this property we can fix the width of the Field to his default width size / avoid it.
        /// DataTime & Date get a default width (suiting international formatting issues for expl.).
        /// </summary>
        public bool FixedWidth
        {
            get { return this.mFixedWidth; }
            set 
            { 
                this.mFixedWidth = value;
                if (this.FixedWidthChanged != null)
                {
                    this.FixedWidthChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// When a FieldPack is disabled, it will not be drawn any more, and the editor event
        /// won't interact anymore with it.
        /// </summary>
        public bool Enabled
        {
            get { return this.mEnabled; }
            set 
            { 
                this.mEnabled = value;
                if (this.OwnerEditor != null)
                {
                    this.OwnerEditor.Invalidate();
                }
            }
        }

        /// <summary>
        /// This property can be used by robots that want a FieldPack Value to be updated
        /// instantly, or by users that don't want this to happen (from the mouse wheel for instance).
        /// </summary>
        public bool RealtimeChange
        {
            get { return this.mRealTimeChange; }
            set { this.mRealTimeChange = value; }
        }
        /// <summary>
        /// Space (in pixels) between field packs.
        /// </summary>
        public int SeparatorWidth
        {
            get { return this.mFieldSeparatorWidth; }
            set 
            { 
                this.mFieldSeparatorWidth = value;
                // Without an owner, the width is only stored and the layout is not recalculated.
                if (this.OwnerEditor != null)
                {
                    this.OwnerEditor.RecalcLayout();
                }
            }
        }
        /// <summary>
        /// Width (in pixels) of the separator that appears between Fields inside this FieldPack.
        /// </summary>
        public int FieldSeparatorWidth
        {
            get { return this.mGroupSeparatorWidth; }
            set 
            { 
                this.mGroupSeparatorWidth = value;
                // Update all Fields in this FieldPack.
                foreach(Field @field in this)
                {
                    // Existing fields get the new width. Fields added later keep their own width.
                    @field.SeparatorWidth = mGroupSeparatorWidth;
                }

                if (this.OwnerEditor != null)
                {
                    this.OwnerEditor.RecalcLayout();
                }
            }
        }

        public void OnVisualAttributeChanged()
        {
            if (this.mOwnerEditor != null)
            {
                this.mOwnerEditor.Refresh();
            }
        }

        /// <summary>
        /// The FieldPack inherits the color defined by its parent FieldPackEditor (unless if we define a
        /// different color in the FieldPack level itself).
        /// </summary>
        public virtual Color ForeColor
        {
            get 
            {
                // An empty color means "inherit", so the editor's color is used. Reading this with
                // no owner editor throws.
                if (this.mForeColor.IsEmpty)
                {
                    return this.mOwnerEditor.GetForeColor();
                }
                else
                {
                    return this.mForeColor;
                }
            }
            set 
            {
                this.mForeColor = value;
                OnVisualAttributeChanged();
            }
        }
        /// <summary>
        /// The FieldPack inherits the color defined by its parent FieldPackEditor (unless if we define a
        /// different color in the FieldPack level itself).
        /// </summary>
        public virtual Color BackColor
        {
            get 
            {
                if (this.mBackColor.IsEmpty)
                {
                    return this.mOwnerEditor.DrawManager.GetEditorBackColor();
                }
                else
                {
                    return this.mBackColor;
                }
            }
            set 
            {
                this.mBackColor = value;
                OnVisualAttributeChanged();
            }
        }
        /// <summary>
        /// The FieldPack inherits the font defined by its parent FieldPackEditor (unless if we define a
        /// different font in the FieldPack level itself).
        /// </summary>
        public virtual Font Font
        {
            get
            {
                // A null font falls back to the editor's font, which needs an owner editor.
                if (this.mFont == null)
                {
                    return this.mOwnerEditor.Font;
                }
                else
                {
                    return this.mFont;
                }
            }
            set
            {
                this.mFont = value;
                // The repaint uses the owner editor and is skipped when the pack is unowned.
                OnVisualAttributeChanged();
                // FontChanged is raised both for this setter and for the owner editor's
                // FontChanged, so listeners see both kinds of change.
                OnFontChanged();
            }
        }

        public event FontChangedEventHandler FontChanged;

        protected void OnFontChanged()
        {
            if (this.FontChanged != null)
            {
                this.FontChanged(this, EventArgs.Empty);
            }
        }

        void OnRefreshUIAppearance(object sender, EventArgs e)
        {
            OnFontChanged();
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new FieldEnumerator(this);
        }

        /// <summary>
        /// This is an inner class that performs iteration on the Fields of a FieldPack.
        /// </summary>
        private class FieldEnumerator : IEnumerator
        {
            /// <summary>
            /// Reference to the FieldPack we enumerate.
            /// </summary>
            FieldPack mFieldPack;
            /// <summary>
            /// Current position.
            /// </summary>
            int mCursor = -1;
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="fieldpack">The FieldPack we want to enumerate.</param>
            public FieldEnumerator(FieldPack fieldpack)
            {
                this.mFieldPack = fieldpack;
            }
            #region IEnumerator Members

            public bool MoveNext()
            {
                this.mCursor++;
                // The enumerator reads Count live, so removing fields while enumerating ends the
                // loop early instead of throwing.
                return this.mCursor < this.mFieldPack.Count;
            }

            public void Reset()
            {
                this.mCursor = -1;
            }

            public object Current
            {
                // Before MoveNext or after the end, Current returns the EmptyField and does not
                // throw.
                get { return this.mFieldPack.GetField(this.mCursor); }
            }

            #endregion
        }

        #endregion IEnumerable Members

        ///<summary>
        /// Contains the rectangle (in the Editor client coordinates) where this FieldPack is located.
        /// This information is computed and dispatched to underlying Fields in the BeginDraw overridden procedure.
        /// Then it is used to know where to display the FieldPack (especially the Field that is currently on Selected state).
        /// This rectangle is also used by hit-testing code to find the FieldPack under the mouse cursor.
        ///</summary>
        public Rectangle CurrentlyDisplayedAtRect
        {
            get { return this.mCurrentlyDisplayedAtRect; }
            set { this.mCurrentlyDisplayedAtRect = value; }
        }

        public virtual void RepositionFields(Graphics graphics, Rectangle availableRect)
        {
            // The extra row of height is only in the local copy; the caller's rectangle is passed
            // by value and is not changed.
            availableRect.Height = availableRect.Height + 1;
            // We need to center fields in the entire client rect, because the rows of fields cannot be scrolled vertically, only horizontally.
            // We use the OwnerEditor directly because the availableRect may have been already shifted by the FieldPackEditor.X 
            // (if the UI is scrolled of such distance)
            int verticalSpaceLeft = this.OwnerEditor.ClientSize.Height - this.Font.Height;
            int y = verticalSpaceLeft / 2 + availableRect.Top;
            // An odd leftover pixel goes above the text, so the text sits one pixel lower rather
            // than higher.
            if (verticalSpaceLeft % 2 == 1)
            {
                y++;
            }

            int separatorWidth = 0;

            int x = availableRect.Left;

            foreach (Field field in this)
            {
                Size fieldPackSize = field.GetSize(graphics);

                Rectangle displayedAtRect = new Rectangle(x, y, fieldPackSize.Width, fieldPackSize.Height);

                // Zero-width fields still get a rectangle so hit-testing and drawing see a defined
                // position, but they add no width and no separator to the running x.
                if (fieldPackSize.Width > 0)
                {
                    separatorWidth = field.SeparatorWidth;
                    field.CurrentlyDisplayedAtRect = displayedAtRect;
                    x = x + fieldPackSize.Width + separatorWidth;
                }
                else
                {
                    field.CurrentlyDisplayedAtRect = displayedAtRect;
                }
            }
            // The separator that trails the last visible field is taken off the pack's width.
            // Example: fields 20 and 30 wide with separator 1 give x = Left + 52 and width 51.
            // With no visible field, the width is 0.
            this.CurrentlyDisplayedAtRect = new Rectangle(availableRect.Left, availableRect.Top,
                x - availableRect.Left - separatorWidth, availableRect.Height);
        }

        private void RepaintField(Graphics graphics, Field field, ref int separatorWidthBefore)
        {
            Rectangle dispRect = field.CurrentlyDisplayedAtRect;
            if (dispRect.Width > 0)
            {
                Color backColor;
                if (this.InEditionWithDropDown && OwnerEditor.HighlightPackWhenDroppedDown)
                {
                    backColor = SystemColors.Highlight;
                }
                else
                {
                    backColor = field.BackColor;
                }

                using (Brush backBrush = new SolidBrush(backColor))
                {
                    // The fill reaches back over the separator left of this field and covers the
                    // full client height, so the gap and the area above and below the text get
                    // this field's back color.
                    Rectangle filledRect = new Rectangle(dispRect.Left - (separatorWidthBefore == 0 ? 0 : separatorWidthBefore),
                                                            0, dispRect.Width + separatorWidthBefore, this.OwnerEditor.ClientSize.Height);
                    // Field rectangles are in unscrolled coordinates, so the fill rectangle is
                    // mapped through the editor's scroll offset before painting.
                    graphics.FillRectangle(backBrush, this.OwnerEditor.GetClientRectangleWithScrolling(filledRect));
                }
                // The field is drawn highlighted when it is selected in a focused editor, or when the whole pack is highlighted by its drop-down.
                field.Draw(graphics, dispRect, (field.Selected && this.OwnerEditor.Focused) || (this.InEditionWithDropDown && this.OwnerEditor.HighlightPackWhenDroppedDown));

                // The separator width is passed back through the ref argument, so the next field
                // fills the gap to its left. Fields with zero width leave it unchanged.
                separatorWidthBefore = field.SeparatorWidth;
            }
        }

        /// <summary>
        /// A Field Pack that "has many faces" should impact this BeginDraw accordingly.
        /// The Prototype Field Pack returns its whole photo directly in this implementation.
        /// <br>The selected field is never returned in this list, since it is always the
        /// last in the list to be displayed at the top of other fields. (a bug encountered that way
        /// is nasty on form elements that only support the Paint event ...)</br>
        /// </summary>
        /// <param name="graphics">In order for the FieldPack to be best judged, we give a hand to Metrics...</param>
        public virtual void Draw(System.Drawing.Graphics graphics)
        {
            // This tracks the separator width of the most recently placed field, whether or not
            // that field is selected.
            int separatorWidthBeforeSelectedField = 0;
            Field selectedField = null;
            int separatorWidthSelectedField = 0;
            foreach (Field field in this)
            {
                // The selected field is painted last so that its back fill does not paint over its
                // own highlight or focus drawing. It is painted with the separator width of the
                // field just before it, which is saved here.
                if (field.Selected) // We handle the selected field the last, because of the Focal Rectangle problem.
                {
                    selectedField = field;
                    separatorWidthSelectedField = separatorWidthBeforeSelectedField;
                    // The running separator continues from the selected field, so the field after
                    // it still fills the gap between them.
                    separatorWidthBeforeSelectedField = field.SeparatorWidth;
                }
                else
                {
                    RepaintField(graphics, field, ref separatorWidthBeforeSelectedField);
                }
            }
            if (selectedField != null)
            {
                RepaintField(graphics, selectedField, ref separatorWidthSelectedField);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared before the owner is dropped.
                if (this.mDataBindings != null)
                {
                    this.mDataBindings.Clear();
                }

                // Setting OwnerEditor to null detaches the font handler from the editor.
                this.OwnerEditor = null;

                if (this.mEmptyFieldPack != null)
                {
                    // The placeholder pack is disposed here, and a later read of EmptyFieldPack
                    // would create a new one.
                    this.mEmptyFieldPack.Dispose();
                    this.mEmptyFieldPack = null;
                }
            }
            base .Dispose(disposing);
        }

        #endregion

        #region Drop down support
        /// <summary>
        /// Returns an instance of the control to be displayed when drop-down is raised.
        /// The drop-down content is typically a shared instance (but the interface does not require that).
        /// </summary>
        /// <returns></returns>
        public virtual IDropDownContent GetDropDownContent()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Perform forefront action (predefined or specific) depending on the context.
        /// </summary>
        public virtual void GoHome()
        {
        }
        /// <summary>
        /// The EmptyField instance.
        /// </summary>
        public Field EmptyField = new EmptyField();

        object pPreviousValue = null;
    }
}
