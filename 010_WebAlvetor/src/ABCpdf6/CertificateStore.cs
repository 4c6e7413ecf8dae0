/*
 * Holds a set of reference X.509 certificates read from files and checks whether a supplied
 * certificate chain leads back to one of them. AddFromFile fills the shared list mCertificates and
 * records each file name so the same file is not loaded twice. VerifyCertificates walks the
 * supplied chain upward from its first entry. At each step it asks IsIssuedByStore whether a
 * stored certificate signed the current one. Clear empties both the list and the file record, so
 * the same files can be loaded again.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Cryptography;

using org.bouncycastle.asn1;
using org.bouncycastle.asn1.x509;
using org.bouncycastle.jce.provider;
using org.bouncycastle.x509;

namespace WebAlvetor.ABCpdf6
{
	/// <summary>
	/// Certificate store
	/// </summary>

    /// <exclude/>
    internal class CertificateStore
	{
		public CertificateStore()
		{
		}

        #region Properties
        /// <summary>
        /// Returns a new array copied from the list, so changing the returned array does not change
        /// the store.
        /// </summary>
        public org.bouncycastle.x509.X509Certificate[] Certificates
        {
            get
            {
                org.bouncycastle.x509.X509Certificate[] array = new org.bouncycastle.x509.X509Certificate[mCertificates.Count];
                mCertificates.CopyTo(array);
                return array;
            }
        }
        #endregion

        #region Internals
        ArrayList mCertificates = new ArrayList();
        /// <summary>
        /// The true argument makes file-name lookups case-insensitive, so "A.cer" and "a.cer" count
        /// as the same file.
        /// </summary>
        HybridDictionary mFiles = new HybridDictionary(true);
        public void AddFromFile(string[] fileName)
        {
            foreach (string s in fileName)
            {
                AddFromFile(s);
            }
        }
        public void AddFromFile(string fileName)
        {
            if (mFiles.Contains(fileName)) return;
            mFiles.Add(fileName, true);
            using (FileStream stm = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                X509CertificateParser parser = new X509CertificateParser(stm);
                // One file may hold several certificates; reading stops when ReadCertificate
                // returns null.
                while (true)
                {
                    org.bouncycastle.x509.X509Certificate cert = parser.ReadCertificate();
                    if (cert == null) break;
                    mCertificates.Add(cert);
                }
            }
        }
        /// <summary>
        /// Returns true when the walk from certificates[0] reaches a certificate that a stored
        /// certificate signed, and every certificate visited on the way is valid at calendar.
        /// Example: for [leaf, intermediate], the leaf is checked against the store first. The
        /// intermediate is chosen next because its public key verifies the leaf, and it is then
        /// checked against the store.
        /// </summary>
        public bool VerifyCertificates(org.bouncycastle.x509.X509Certificate[] certificates, System.DateTime calendar)
		{
            if (certificates == null || certificates.Length == 0) return false;
            // walk the chain upwards from the signer certificate
            bool[] used = new bool[certificates.Length];
            int current = 0;
            while (true)
            {
                org.bouncycastle.x509.X509Certificate cert = certificates[current];
                // Marking visited entries means each step takes a new index, so the loop ends
                // after at most Length steps.
                used[current] = true;
                if (!cert.isValid(calendar)) return false; // check expiry
                if (IsIssuedByStore(cert, calendar)) return true;
                int next = -1;
                for (int i = 0; i < certificates.Length; i++)
                {
                    if (used[i]) continue;
                    try // .verify checks .getPublicKey() which for some certs isn't permitted and may return a NullPointerException
                    {
                        if (cert.verify(certificates[i].getPublicKey())) { next = i; break; }
                    }
                    catch { }
                }
                // No remaining certificate signed the current one, so the chain cannot be
                // completed.
                if (next < 0) return false;
                current = next;
            }
		}
        private bool IsIssuedByStore(org.bouncycastle.x509.X509Certificate cert, System.DateTime calendar)
        {
            foreach (org.bouncycastle.x509.X509Certificate rcert in mCertificates)
            {
                try
                {
                    // Stored certificates that are not valid at calendar are passed over.
                    if (rcert.isValid(calendar))
                    {
                        try // .verify checks .getPublicKey() which for some certs isn't permitted and may return a NullPointerException
                        {
                            if (cert.verify(rcert.getPublicKey())) return true; // compare the certs
                        }
                        catch { continue; }
                    }
                }
                catch
                {
                    // there's a problem with the date stored in the reference certificate
                }
            }
            return false;
        }
        public void Clear()
        {
            mCertificates.Clear();
            mFiles.Clear();
        }
        #endregion
	}
}
