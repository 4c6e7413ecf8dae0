using System.ComponentModel;

namespace WebAlvetor.ABCpdf7 {
	/// <summary>
	/// The error-handling option for read operations.
	/// </summary>
	[Category("Settings")]
	[Description("The error-handling option for read operations.")]
	public enum ErrorHandlingType {
		/// <summary>
		/// Produces output until an error is encountered.
		/// </summary>
		[Category("Settings")]
		[Description("Produces output until an error is encountered.")]
		OutputUntilError,
		/// <summary>
		/// No output is produced when an error is encountered.
		/// </summary>
		[Category("Settings")]
		[Description("No output is produced when an error is encountered.")]
		NoOutputOnError,
	}
}
