namespace CertificateSelector {
	/// <summary>
	/// Callbacks of CertificateManager: ListUserStores() and ListMachineStores() report each store name
	/// through FireStoreList, ListStoreCertificates() reports each certificate of the open store through
	/// FireCertList.
	/// </summary>
	internal interface ICertificateEvents {
		void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
		void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
		void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
		void FireError(int errorCode, string description);
		void FireStoreList(string certStore);
	}
}
