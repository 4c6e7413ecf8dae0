using System;
using System.Windows.Forms;
using System.Drawing;

namespace RenbeTra.SmartFieldPackEditor
{
	// ************************************************************************
	/// <summary>
	/// Implementation of a drop down button that is meant to appear at position
	/// 0,0 in the first FieldPack of the editor when it contains buttons for some
	/// other FieldPacks below. This field allows opening the dropdown content
	/// that has been associated with the other Fieldpack having its Buttons
	/// property set to true (for example a NumberFieldPack in UpDown mode)
	/// </summary>
	// ************************************************************************
	public class DropDownButtonField : Field
	{
		#region Private members

		/// <summary>
		/// Set only by a left button press while no drop-down is open. OnMouseUp needs it to open
		/// the drop-down.
		/// </summary>
		private bool mButtonDown = false;
		private bool mMouseOn = false;
		private DropDownContainer mDropDownContainer;
		/// <summary>
		/// Pack currently edited through the drop-down. A non-null value means the drop-down is in
		/// use.
		/// </summary>
		private FieldPack mBuddyFieldPack = null;
		public delegate void DropDownEventHandler(object sender, DropDownEventArgs e);

		#endregion Private members

		#region Constructor

		/// ***************************************************
		/// <summary>
		/// DropDownButtonField class default contructor
		/// </summary>
		///
		/// ***************************************************
		public DropDownButtonField()
		{
			// The name comes from a localized string table and is shared by all instances.
			this.Name = FieldName;
			this.ReadOnly = true;
			this.Actionable = true;
			// The container is created once per field and reused for every drop-down opening.
			this.mDropDownContainer = new DropDownContainer(this);
		}

		#endregion Constructor

		#region Public overriden members

		/// ***************************************************
		/// <summary>
		/// Implementation of the public readonly FieldName
		/// indicator for the name of this field
		/// </summary>
		/// ***************************************************
		public static readonly string FieldName = Cryptography.LocalizedStrings.GetString(3354);

		/// ***************************************************
		/// <summary>
		/// Overriden implementation of virtual Selectable property
		/// which is set to false here to avoid the button field
		/// being selectable
		/// </summary>
		/// <returns>false in any case (button field can never be)</returns>
		/// ***************************************************
		public override bool Selectable
		{
			get
			{
				return false;
			}
			// Writes are ignored, so the button can never become selectable.
			set
			{
			}
		}

		/// ***************************************************
		/// <summary>
		/// Returned size of this is the width of a scroll bar
		/// and the owner editor's height
		/// </summary>
		/// <param name="graphics">
		/// The graphics object being used for painting
		/// the editor. This is only used here for the
		/// editor dimension property
		/// </param>
		/// <returns>The desired size of our button</returns>
		/// ***************************************************
		public override Size GetSize(Graphics graphics)
		{
			// The button is as wide as a vertical scroll bar and as tall as the whole editor
			// client area.
			return new Size(SystemInformation.VerticalScrollBarWidth,
				this.OwnerFieldPack.OwnerEditor.ClientRectangle.Height);
		}

		/// ***************************************************
		/// <summary>
		/// Draw DropDownButton.
		/// </summary>
		/// <param name="graphics">Graphics instance to use when drawing.</param>
		/// <param name="rect">Rectangle where to draw the cell content.</param>
		/// <param name="selected">
		/// Indicator if the cell is the currently selected one.
		/// Useful to manage highlighting.
		/// </param>
		/// ***************************************************
		public override void Draw(Graphics graphics, Rectangle rect, bool selected)
		{
			// The rectangle is mirrored in right-to-left layout before drawing.
			rect = this.TranformRectIfRTL(rect);
			this.OwnerFieldPack.OwnerEditor.DrawDropDownButton(graphics,
				rect, this.mButtonDown, this.mMouseOn,
				this.OwnerFieldPack.OwnerEditor.Enabled,
				this.OwnerFieldPack.Enabled);
		}

		/// ***************************************************
		/// <summary>
		/// Here we handle the left button mouse down when the
		/// editor is not already in dropdown to start editing in
		/// dropdown mode a compatible fieldpack that appears after
		/// us (in right direction) in the editor
		/// </summary>
		/// <param name="e">Arguments of the event</param>
		/// ***************************************************
		public override void OnMouseDown(MouseEventArgs e)
		{
			// A click while the drop-down is open closes it without taking its value.
			if (this.OwnerFieldPack.Enabled)
			{
				if (this.mBuddyFieldPack != null)
				{
					this.CloseDropDown(false);
				}
				else
				{
					if (e.Button == MouseButtons.Left)
					{
						this.mButtonDown = true;
						this.mMouseOn = true;
						this.OwnerFieldPack.OwnerEditor.Invalidate();
						// Capture keeps mouse-up events coming to the editor even if the pointer
						// leaves the button before release.
						this.OwnerFieldPack.OwnerEditor.Capture = true;
					}
				}
			}
			base.OnMouseDown(e);
		}

		/// ***************************************************
		/// <summary>
		/// Method to handle the mouse move event over
		/// us by just redrawing ourself with the right
		/// state
		/// </summary>
		/// <param name="e">Argumesnt of the event</param>
		/// ***************************************************
		public override void OnMouseMove(MouseEventArgs e)
		{
			if (!this.mMouseOn)
			{
				this.mMouseOn = true;
				this.OwnerFieldPack.OwnerEditor.Invalidate();
			}
			base.OnMouseMove(e);
		}

		/// ***************************************************
		/// <summary>
		/// Here we handle mouse up to start the edition in drop down
		/// mode
		/// </summary>
		/// <param name="e">Event arguments</param>
		/// ***************************************************
		public override void OnMouseUp(MouseEventArgs e)
		{
			if (this.mButtonDown)
			{
				// The drop-down opens only if the pointer is still on the button when the button
				// is released.
				if (this.mMouseOn && !this.IsDroppedDown())
				{
					this.RunButton();
				}
			}
			this.mButtonDown = false;
			this.mMouseOn = false;
			this.OwnerFieldPack.OwnerEditor.Invalidate();
			// State and capture are cleared on every mouse-up, even when nothing was opened.
			this.OwnerFieldPack.OwnerEditor.Capture = false;

			base.OnMouseUp(e);
		}

		/// ***************************************************
		/// <summary>
		/// Method implementation to redraw ourself as unstressed
		/// when mouse leaves us
		/// </summary>
		/// <param name="e">Event arguments</param>
		/// ***************************************************
		public override void OnMouseLeave(EventArgs e)
		{
			this.mMouseOn = false;
			this.OwnerFieldPack.OwnerEditor.Invalidate();

			base.OnMouseLeave(e);
		}

		/// ***************************************************
		/// <summary>
		/// Method when a key has been pressed in the editor
		/// where the dropdown button is
		/// </summary>
		/// <param name="e">Event arguments</param>
		/// ***************************************************
		public override void OnKeyDown(KeyEventArgs e)
		{
			// F4 and Alt+Down open the drop-down when it is not already open.
			if ((e.KeyCode == Keys.F4 ||
				(e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt)) && !this.IsDroppedDown())
			{
				this.RunButton();
			}
		}

		/// ***************************************************
		/// <summary>
		/// Really start editing with a fieldpack in its drop
		/// down mode. The selected fieldpack is used when it can
		/// be edited in that mode, otherwise the first fieldpack
		/// of the editor that can be.
		/// </summary>
		/// ***************************************************
		public void RunButton()
		{
			FieldPackEditor editor = this.OwnerFieldPack.OwnerEditor;

			Field field = editor.SelectedField;

			// If the field is not null, it's that the editor and the field
			// are avalaible to get the buddy fieldpack.
			if (field != null && field.OwnerFieldPack.CanBeEditedWithDropDown)
			{
				mBuddyFieldPack = field.OwnerFieldPack;
			}
			else
			{
				for (int i = 0; i < this.OwnerFieldPack.OwnerEditor.Count; i++)
				{
					FieldPack fp = this.OwnerFieldPack.OwnerEditor.GetFieldPack(i);
					
					if (fp.CanBeEditedWithDropDown)
					{
						this.mBuddyFieldPack = fp;
						break;
					}
				}
			}

			// If no pack supports drop-down editing, nothing opens and the buddy pack stays null.
			if (this.mBuddyFieldPack != null)
			{
				IDropDownContent content = this.mBuddyFieldPack.GetDropDownContent();
				this.mBuddyFieldPack.OwnerEditor.InitDropDownContent(content);
				// The editor is set before the value, because content such as the calendar records
				// the editor's value when the editor is assigned.
				content.Editor = this.mBuddyFieldPack.OwnerEditor;
				content.Value = this.mBuddyFieldPack.Value;
				this.mDropDownContainer.SetContent(content);
				// CloseDropDown detaches this handler, so each opening adds exactly one.
				this.mDropDownContainer.MustBeClosed += new DropDownContainer.MustBeClosedEventHandler(mDropDownContainer_MustBeClosed);
				this.mBuddyFieldPack.InEditionWithDropDown = true;
				this.mDropDownContainer.ContentControl.Dock = DockStyle.Fill;
				this.OnDropDown(new DropDownEventArgs(this.mDropDownContainer));
				// DropDown subscribers run before the container becomes visible, so they can
				// adjust it first.
				this.mDropDownContainer.Visible = true;
			}
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Event Occured when dropdown is shown.
		/// </summary>
		/// ------------------------------------------------------------
		public event DropDownEventHandler DropDown;

		/// ------------------------------------------------------------
		/// <summary>
		/// Event Occured when dropdown is shown.
		/// </summary>
		/// ------------------------------------------------------------
		protected virtual void OnDropDown(DropDownEventArgs eventargs)
		{
			if (this.DropDown != null)
				this.DropDown(this, eventargs);
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Event Occured when dropdown is closed.
		/// </summary>
		/// ------------------------------------------------------------
		public event DropDownEventHandler CloseUp;

		/// ------------------------------------------------------------
		/// <summary>
		/// Event Occured when dropdown is closed.
		/// </summary>
		/// ------------------------------------------------------------
		protected virtual void OnCloseUp(DropDownEventArgs eventargs)
		{
			if (this.CloseUp != null)
				this.CloseUp(this, eventargs);
		}

		#endregion Public overriden members

		#region Public methodes.

		/// ------------------------------------------------------------
		/// <summary>
		/// State of dropdown window.
		/// </summary>
		/// ------------------------------------------------------------
		public bool IsDroppedDown()
		{
			// Both conditions are needed: a buddy pack must be set and still be marked as being
			// edited.
			return ((this.mBuddyFieldPack != null) && (this.mBuddyFieldPack.InEditionWithDropDown == true));
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Close drop down window
		/// </summary>
		/// <param name="validateValue">
		/// Determines if slot must take value from dropdown content.
		/// </param>
		/// ------------------------------------------------------------
		public void CloseDropDown(bool validateValue)
		{
			// This requires an open drop-down. A null buddy pack throws here.
			this.mBuddyFieldPack.InEditionWithDropDown = false;

			if (validateValue)
				this.mBuddyFieldPack.Value = this.mDropDownContainer.DropDownContent.Value;

			this.mBuddyFieldPack = null;
			this.mDropDownContainer.MustBeClosed -= new DropDownContainer.MustBeClosedEventHandler(mDropDownContainer_MustBeClosed);
			this.mDropDownContainer.Visible = false;
			this.mDropDownContainer.SetContent(null);
			this.OnCloseUp(new DropDownEventArgs(this.mDropDownContainer));
		}

		#endregion Public methodes.

		#region Events

		private void mDropDownContainer_MustBeClosed(object sender, MustBeClosedEventArgs e)
		{
			this.CloseDropDown(e.ValidateValue);
		}

		#endregion Events
	}
}
