using System;
using System.ComponentModel;
using System.Diagnostics;
using WebAlvetor.ABCpdf6.Objects;

namespace WebAlvetor.ABCpdf6.Operations
{
	/// <summary>
	/// Provides data related to an <see cref="Operation"> about to be performed on an <see cref="IndirectObject">.
	/// </summary>
	[Category("Settings"), Description("Provides data related to an Operation about to be performed on an IndirectObject.")]
	public class ProcessingObjectEventArgs : CancelEventArgs
	{
		#region Fields
		/// <summary>
		/// Hidden from debugger variable views; Cancel from the base class remains visible.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IndirectObject _obj;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private object _tag;
		#endregion

		#region Constructors
		/// <summary>
		/// Create a new <see cref="ProcessingObjectEventArgs">.
		/// </summary>
		/// <param name="obj">The <see cref="IndirectObject"> to be processed.</param>
		[Category("Settings"), Description("ProcessingObjectEventArgs constructor.")]
		public ProcessingObjectEventArgs(IndirectObject obj)
		{
			// Tag is left at its default of null and Cancel starts false from the base class, so
			// the step proceeds unless a handler sets Cancel to true.
			_obj = obj;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the <see cref="IndirectObject"> to be processed.
		/// </summary>
		/// <value>The <see cref="IndirectObject"> to be processed.</value>
		[Category("Settings"), Description("Gets the IndirectObject to be processed.")]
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
			// Shared by all handlers of one raised event, so a later handler overwrites an earlier
			// handler's value.
			set { _tag = value; }
			get { return _tag; }
		}
		#endregion
	}
}
