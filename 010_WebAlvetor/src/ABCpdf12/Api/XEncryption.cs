namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// Encryption applied when the document is saved. Type: 0 none, 1 RC4 40 bit, 2 RC4 128 bit,
	/// 3 AES 128 bit, 4 AES 256 bit.
	/// </summary>
	public class XEncryption
	{
		public int Type { get; set; }
		public string Password { get; set; }
		public string OwnerPassword { get; set; }
		public bool CanPrint { get; set; } = true;
		public bool CanChange { get; set; } = true;
		public bool CanCopy { get; set; } = true;
		public bool CanEdit { get; set; } = true;
		public bool CanExtract { get; set; } = true;
	}
}
