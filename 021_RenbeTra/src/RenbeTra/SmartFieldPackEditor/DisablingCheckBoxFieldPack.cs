/*
 * Checkbox field pack that enables or disables every other field pack in its owning editor. It
 * hooks its first field's ValueChanged and the editor's FieldPackRemoving whenever OwnerEditor is
 * assigned. A checkbox change accepted by the editor copies the checked state to all other packs
 * and their EmptyFieldPack. Removing this pack while unchecked re-enables them before unhooking.
 */
#region Using directives


#endregion Using directives

namespace RenbeTra.SmartFieldPackEditor
{
	/// -----------------------------------------------------------------
	/// <summary>
	/// Specific FieldPack to enable/disable the rest of FieldPacks if its value change.
	/// </summary>
	/// -----------------------------------------------------------------
	public class DisablingCheckBoxFieldPack : CheckBoxFieldPack
	{
		#region Constructor

		/// -----------------------------------------------------------------
		/// <summary>
		/// DisablingCheckBoxFieldPack class constructor.
		/// </summary>
		/// -----------------------------------------------------------------
		public DisablingCheckBoxFieldPack() : base()
		{
		}

		#endregion Constructor

		#region Properties

		public override FieldPackEditor OwnerEditor
		{
			get
			{
				return base.OwnerEditor;
			}
			set
			{
				// Handlers are detached from the previous editor before switching, so reassigning
				// the owner does not stack handlers on the old editor.
				if (base.OwnerEditor != null)
				{
					this.GetField(0).ValueChanged -= new Field.ValueChangedEventHandler(DisablingCheckBoxFieldPack_ValueChanged);
					this.OwnerEditor.FieldPackRemoving -= new FieldPackEditor.FieldPackRemovingEventHandler(DisablingCheckBoxFieldPack_FieldPackRemoving);
				}

				base.OwnerEditor = value;

				if (base.OwnerEditor != null)
				{
					this.GetField(0).ValueChanged += new Field.ValueChangedEventHandler(DisablingCheckBoxFieldPack_ValueChanged);
					this.OwnerEditor.FieldPackRemoving += new FieldPackEditor.FieldPackRemovingEventHandler(DisablingCheckBoxFieldPack_FieldPackRemoving);
				}
			}
		}

		#endregion Properties

		#region Events

		private void DisablingCheckBoxFieldPack_FieldPackRemoving(object sender, FieldPackRemovingEventArgs e)
		{
			// The check skips removals of other packs.
			if (e.FieldPack == this)
			{
				bool enableValue = (bool)this.CheckboxField.Value;

				// While unchecked the other packs may be disabled, so they are turned back on
				// before this pack leaves.
				if (!enableValue)
				{
					foreach (FieldPack fpack in this.OwnerEditor.FieldPackCollection)
					{
						if (fpack != this)
						{
							fpack.Enabled = true;
							fpack.EmptyFieldPack.Enabled = true;
						}
					}
				}

				// Only the editor handler is detached here; the field's ValueChanged handler stays
				// until OwnerEditor is reassigned.
				this.OwnerEditor.FieldPackRemoving -=
					new FieldPackEditor.FieldPackRemovingEventHandler(DisablingCheckBoxFieldPack_FieldPackRemoving);
			}
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Event when value has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// ------------------------------------------------------------
		private void DisablingCheckBoxFieldPack_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			CheckboxField f = sender as CheckboxField;

			// If the value has been accepted
			if (!this.OwnerEditor.OnCheckboxChanged(f))
			{
				// Checked (true) enables every other pack and its EmptyFieldPack; unchecked
				// (false) disables them.
				bool enableValue = (bool)f.Value;

				foreach (FieldPack fpack in this.OwnerEditor.FieldPackCollection)
				{
					if (fpack != this)
					{
						fpack.Enabled = enableValue;
						fpack.EmptyFieldPack.Enabled = enableValue;
					}
				}
			}
		}

		#endregion Events
	}
}
