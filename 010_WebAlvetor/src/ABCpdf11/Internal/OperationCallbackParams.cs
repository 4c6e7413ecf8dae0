using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal
{
	#region struct OperationCallbackParams

	/// <summary>
	/// Passed to the native callback. FieldFlags records which optional fields hold valid values.
	/// </summary>
	struct OperationCallbackParams
	{
		#region public methods

		/// <summary>
		/// Test if a flag is set.
		/// </summary>
		/// <param name="flag">Flag to test.</param>
		/// <returns>True is the flag is set. False if the flag is not set.</returns>
		public bool HasField(OperationFieldFlags flag)
		{
			return (FieldFlags & flag) != 0;
		}

		/// <summary>
		/// Set a field and mark it as set with a flag.
		/// </summary>
		/// <typeparam name="T">Type of the field.</typeparam>
		/// <param name="field">Field to set.</param>
		/// <param name="value">New value.</param>
		/// <param name="flag">Flag associated with the field.</param>
		public void SetField<T>(ref T field, T value, OperationFieldFlags flag) where T : struct
		{
			field = value;
			FieldFlags |= flag;
		}

		/// <summary>
		/// A null value clears the field to its default and removes its flag, so HasField reports
		/// the field as absent.
		/// </summary>
		public void SetField<T>(ref T field, T? value, OperationFieldFlags flag) where T : struct
		{
			if (value.HasValue)
			{
				field = value.Value;
				FieldFlags |= flag;
			}
			else
			{
				field = new T();
				FieldFlags &= ~flag;
			}
		}

		#endregion

		#region ivars

		public Int32 Id;

		public OperationFieldFlags FieldFlags;

		public Int32 EventType;

		public Int32 PageNumber;

		public Int32 PageCount;

		public Int32 DocNumber;

		public Int32 DocCount;

		public Double Width;

		public Double Height;

		/// <summary>
		/// Marshalled as a single byte to match the native boolean.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		public Boolean Handled;

		public Int64 StreamPosition;

		public Int64 StreamLength;

		/// <summary>
		/// Native text pointer. It is not owned by this struct.
		/// </summary>
		public IntPtr Text;

		#endregion
	}

	#endregion
}
