namespace WebAlvetor.ABCpdf12.Internal {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using WebAlvetor.ABCpdf12;
	using WebAlvetor.ABCpdf12.Atoms;
	using WebAlvetor.ABCpdf12.Objects;
	using WebAlvetor.ABCpdf12.Operations;
	using WebAlvetor.ABCpdf12.Delta;
	using WebAlvetor.ABCpdf12.Delta.Objects;

	/// <summary>
	/// PreferOCSP is zero, so it is the value when no bit is set, and a HasFlag check for it is
	/// always true. TimestampVRI is a separate bit that can be combined with any choice.
	/// </summary>
	[Flags]
	internal enum DSSRevocationPolicy {
		PreferOCSP = 0, //Only fetch the OCSP for revocation info
		PreferCRL = 1, //Only fetch the CRL for revocation info
		PreferOCSPAndCRL = 2, //Fetch both the OCSP and the CRL if they are available. Include both in the DSS.
		TimestampVRI = 4, //Fetch the OCSP/CRL as usual but place the values in the DTS VRI dictionary.
	}
}
