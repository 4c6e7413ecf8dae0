using System;

namespace CertificateSelector {
	/// <summary>
	/// Opening the certificate stores as another user account. Logging on as another user is a
	/// Windows service that this runtime does not have, so Impersonate() refuses; the form then
	/// reports "Failed User Change" and calls RevertToSelf(), which leaves the current user in place.
	/// </summary>
	internal class UserStore {
		public void Impersonate(string user, string password) {
			throw new NotSupportedException("Changing the user account is not supported on this platform.");
		}

		public void RevertToSelf() {
		}
	}
}
