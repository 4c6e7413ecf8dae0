using System;

namespace CertificateSelector {
	/// <summary>
	/// Base of the copyable value classes (CatalogItem, CacheEntry).
	/// </summary>
	internal abstract class CloneableBase : ICloneable {
		public abstract object Clone();
	}
}
