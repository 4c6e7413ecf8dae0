#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion Using directives

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
	/// <summary>
	/// Drop down content for a month calendar inside a datetime picker
	/// </summary>
	[ToolboxItem(false)]
	public class MonthCalendarDropDown : MonthCalendar, IDropDownContent
	{
		#region Private members

		/// <summary>
		/// Container that hosts this calendar. It is needed to close the drop-down and to shape its
		/// region.
		/// </summary>
		private DropDownContainer mDropDownContainer = null;
		/// <summary>
		/// Value of the edited picker when the editor was assigned. Escape restores it.
		/// </summary>
		private object mPreviousValue = null;
		private DateTimePicker mDateTimePicker = null;
		private bool mAutoUpdateDateTimePicker = true;

		#endregion Private members

		#region Constructors

		/// ------------------------------------------------------------
		/// <summary>
		/// Contructor of the MonthCalendarDropDown
		/// </summary>
		/// <param name="minValue">minimum year, month, day the user can navigate to</param>
		/// <param name="maxValue">maximum year, month, day the user can navigate to</param>
		/// ------------------------------------------------------------
		public MonthCalendarDropDown(DateTime minValue, DateTime maxValue)
		{
			// With no border, the region computed in UpdateRegion is applied to the container as
			// is.
			this.BorderStyle = BorderStyle.None;
			// MinDate is set before MaxDate, so minValue must not be later than the current
			// MaxDate.
			this.MinDate = minValue;
			this.MaxDate = maxValue;
		}

		#endregion Constructors

		#region Properties

		/// ------------------------------------------------------------
		/// <summary>
		/// Automatically update the DateTimePicker value when a date is selected
		/// </summary>
		/// ------------------------------------------------------------
		public bool AutoUpdateDateTimePicker
		{
			// Write-only. When false, only clicks that hit a day number, or the clear or today
			// buttons, push values to the picker.
			set
			{
				this.mAutoUpdateDateTimePicker = value;
			}
		}

		/// ------------------------------------------------------------
		/// <summary/>
		/// ------------------------------------------------------------
		public override bool IsDroppedDown
		{
			// This content only exists while it is shown in the drop-down, so it always reports
			// itself as dropped down.
			get
			{
				return true;
			}
		}

		#endregion Properties

		#region Spécialisation de Control

		/// ------------------------------------------------------------
		/// <summary>
		/// A value has changed, compare with the edited field pack value
		/// </summary>
		/// <param name="valueToCompare"/>
		/// ------------------------------------------------------------
		private bool ValueHasChanged(object valueToCompare)
		{
			// With no picker assigned there is nothing to compare, so no change is ever reported.
			if (this.mDateTimePicker == null)
				return false;
			else
			{
				// Two null values count as equal, and a null paired with a non-null value counts
				// as a change. Otherwise the check uses Equals.
				if (this.mDateTimePicker.Value == null && valueToCompare != null ||
					this.mDateTimePicker.Value != null && valueToCompare == null)
					return true;
				else if (this.mDateTimePicker.Value != null && valueToCompare != null)
					return !this.mDateTimePicker.Value.Equals(valueToCompare);
				else
					return false;
			}
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Event occured when clear button clicked
		/// </summary>
		/// ------------------------------------------------------------
		protected override void OnClearButtonClicked()
		{
			if (this.ValueHasChanged(this.Value))
				this.mDateTimePicker.Value = this.Value;

			base.OnClearButtonClicked();
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Event occured when today button clicked
		/// </summary>
		/// ------------------------------------------------------------
		protected override void OnTodayButtonClicked()
		{
			base.OnTodayButtonClicked();

			if (this.ValueHasChanged(this.Value))
				this.mDateTimePicker.Value = this.Value;
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Value changed
		/// </summary>
		/// ------------------------------------------------------------
		protected override void OnValueChanged()
		{
			// With auto update off, a value changed by navigating months is not pushed. Only a
			// click on a day number forces the update.
			if (this.mAutoUpdateDateTimePicker ||
				this.MouseClickArea.Hitarea == HitArea.DayNumber)
			{
				// This check is separate from ValueHasChanged because that method already returns
				// false when no picker is set.
				if (this.mDateTimePicker != null)
				{
					if (this.ValueHasChanged(this.Value))
						this.mDateTimePicker.Value = this.Value;
				}
			}

			base.OnValueChanged();
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Value is going to change, compare with editor.Value
		/// </summary>
		/// <param name="sender"/>
		/// <param name="e"/>
		/// ------------------------------------------------------------
		protected override void OnValueChanging(object sender, ValueChangingEventArgs e)
		{
			// A value equal to the picker's own value is swallowed here, so neither the picker nor
			// the base class sees the change notification.
			if (this.ValueHasChanged(e.NewValue))
			{
				if (this.mAutoUpdateDateTimePicker ||
					this.MouseClickArea.Hitarea == HitArea.ClearButton ||
					this.MouseClickArea.Hitarea == HitArea.TodayButton ||
					this.MouseClickArea.Hitarea == HitArea.DayNumber)
				{
					// The picker is notified before the base class, so the picker sees the new
					// value first.
					this.mDateTimePicker.OnValueChanging(sender, e);
					base.OnValueChanging(sender, e);
				}
			}
		}

		private void MonthCalendarDropDown_MouseUp(object sender, MouseEventArgs e)
		{
			// The picker's value is null, so ValueHasChanged may not report the change. The value
			// is copied here before closing.
			if (this.MouseClickArea.Hitarea == HitArea.TodayButton &&
				this.mDateTimePicker.Value == null
				)
			{
				this.mDateTimePicker.Value = this.Value;
			}

			if (this.MouseClickArea.Hitarea == HitArea.DayNumber ||
				this.MouseClickArea.Hitarea == HitArea.TodayButton ||
				this.MouseClickArea.Hitarea == HitArea.ClearButton)
			{
				// The change is raised again before closing, so the picker gets the final value
				// even when earlier notifications were filtered.
				this.OnValueChanged();
				this.mDropDownContainer.FireMustBeClosedEvent(false);
			}
		}

		#endregion Spécialisation de Control

		#region IDropDownContent Membres

		/// ------------------------------------------------------------
		/// <summary>
		/// Set dropdown container where is the content
		/// </summary>
		/// ------------------------------------------------------------
		public DropDownContainer DropDownContainer
		{
			set
			{
				this.mDropDownContainer = value;

				// Each assignment adds another MouseUp handler, so this setter is expected to run
				// once per instance.
				this.MouseUp += new MouseEventHandler(this.MonthCalendarDropDown_MouseUp);

				this.UpdateRegion();
			}
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Update region
		/// </summary>
		/// ------------------------------------------------------------
		private void UpdateRegion()
		{
			if (this.mDropDownContainer != null)
			{
				// A null region leaves the container's current region unchanged.
				Region region = DrawManager.GetRegion();

				if (region != null)
					this.mDropDownContainer.Region = region;
			}
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Size of content changed
		/// </summary>
		/// ------------------------------------------------------------
		protected override void OnSizeChanged(EventArgs e)
		{
			// The container region follows the calendar size, so it is recomputed before the base
			// size handling.
			this.UpdateRegion();
			base.OnSizeChanged(e);
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Set field pack to edit
		/// </summary>
		/// ------------------------------------------------------------
		public FieldPackEditor Editor
		{
			set
			{
				// The editor must be a DateTimePicker. Any other editor gives null here, and the
				// next line throws.
				this.mDateTimePicker = value as DateTimePicker;
				this.mPreviousValue = this.mDateTimePicker.Value;
			}
		}

		/// ------------------------------------------------------------
		/// <summary cref="System.Windows.Forms.Control.OnKeyDown">
		/// </summary>
		/// ------------------------------------------------------------
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyData == Keys.Escape)
			{
				// Escape undoes changes made while the drop-down was open and closes it without
				// validating.
				this.Value = this.mPreviousValue;
				this.mDropDownContainer.FireMustBeClosedEvent(false);
			}

			base.OnKeyDown(e);
		}

		/// ------------------------------------------------------------
		/// <summary>
		/// Index selected item (return -1 if not applicable)
		/// </summary>
		/// ------------------------------------------------------------
		public int GetSelectedIndex()
		{
			return -1;
		}

		#endregion IDropDownContent Membres
	}
}
