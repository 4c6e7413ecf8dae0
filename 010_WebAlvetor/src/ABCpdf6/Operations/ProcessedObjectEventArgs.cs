using System;
using System.ComponentModel;
using System.Diagnostics;
using WebAlvetor.ABCpdf6.Objects;

namespace WebAlvetor.ABCpdf6.Operations
{
	/// <summary>
	/// Provides data related to an <see cref="Operation"> which has just been performed on an <see cref="IndirectObject">.
	/// </summary>
	[Category("Settings"), Description("Provides data related to an Operation which has just been performed on an IndirectObject.")]
	public class ProcessedObjectEventArgs : EventArgs
	{
		#region Fields
		/// <summary>
		/// Hidden from debugger variable views so only the public properties show; the same applies
		/// to the other fields here.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IndirectObject _obj;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object _tag;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _successful;
		#endregion

		#region Constructors
		/// <summary>
		/// Create a new <see cref="ProcessedObjectEventArgs">.
		/// </summary>
		/// <param name="obj">The <see cref="IndirectObject"> which has just been processed.</param>
		[Category("Settings"), Description("ProcessedObjectEventArgs constructor.")]
		public ProcessedObjectEventArgs(IndirectObject obj, bool successful)
		{
			// The object is fixed at construction and has no setter, so a handler can inspect it
			// but cannot swap in a different object.
			_obj = obj;
			// Explicit but equivalent to the field default; every new instance starts with no
			// handler data, so a tag set by one handler is seen only by later handlers of the same
			// event instance.
			_tag = null;
			// Like the object, the outcome is read-only after construction; handlers learn whether
			// processing succeeded but cannot change that result.
			_successful = successful;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the <see cref="IndirectObject"> which has just been processed.
		/// </summary>
		/// <value>The <see cref="IndirectObject"> which has just been processed.</value>
		[Category("Settings"), Description("Gets the IndirectObject which has just been processed.")]
		public IndirectObject Object
		{
			get { return _obj; }
		}

		/// <summary>
		/// Gets or sets an object which can be used to save data about the event.
		/// </summary>
		/// <value>The object which can be used to save data about the event.</value>
		[Category("Settings"), Description("Gets or sets an object which can be used to save data about the event.")]
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the processing was successful.
		/// </summary>
		/// <value><c>true</c> if the processing was successful, otherwise <c>false</c>.</value>
		[Category("Settings"), Description("Gets a value indicating whether the processing was successful.")]
		public bool Successful
		{
			get { return _successful; }
		}
		#endregion
	}
}
