namespace WebAlvetor.ABCpdf.Crypto {
	/// <summary>
	/// The type of features a signature requires.
	/// </summary>
	internal enum SignatureCompliance {
		/// <summary>
		/// Zero means no PAdES level is required. The named levels run from 1 to 4, going from the
		/// base signature up to the archive level.
		/// </summary>
		None = 0,
		/// <summary>
		/// Base Level Signature.
		/// </summary>
		PAdES_B_B = 1,
		/// <summary>
		/// Base Level with Time.
		/// </summary>
		PAdES_B_T = 2,
		/// <summary>
		/// Base Level for Long Term Validation.
		/// </summary>
		PAdES_B_LT = 3,
		/// <summary>
		/// Base Level for Long Term Validation Archive.
		/// </summary>
		PAdES_B_LTA = 4
	}
}
