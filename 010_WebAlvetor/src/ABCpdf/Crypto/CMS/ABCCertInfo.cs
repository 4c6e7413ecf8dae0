/*
 * Reads revocation and timestamp endpoints out of a BouncyCastle X.509 certificate. The
 * constructor stores the certificate and creates three empty URL lists. It then fills them from
 * the authority information access and CRL distribution point extensions, so the lists are
 * complete once construction returns. A separate static method reads a timestamp server address
 * from a custom extension without building an instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities.Encoders;

namespace WebAlvetor.ABCpdf.Crypto.CMS
{
    class ABCCertInfo
    {
        /// <summary>
        /// Extension OID looked up by GetTSAUri.
        /// </summary>
        public const string ADOBE_AATL_TSA = "1.2.840.113583.1.1.9.1";
        /// <summary>
        /// Filled only by the constructor; each entry is the string form of a general name, in the
        /// order the extension lists it.
        /// </summary>
        public List<string> OCSPUrls;
       
        public List<string> CAIsserCertUrls;
        public List<string> CRLDistributionPointUrls;
        
        X509Certificate theCert;

        public ABCCertInfo(X509Certificate cert)
        {
            theCert = cert;
            // The lists are created before parsing so that a certificate lacking either extension
            // still yields empty lists rather than null ones.
            OCSPUrls = new List<String>();
            CAIsserCertUrls = new List<String>();
            CRLDistributionPointUrls = new List<String>();
            
            ParseCertificateExtensions();
            
        }

        private void ParseCertificateExtensions()
        {
            ParseAccessDescriptions();
            ParseCRLDistributionPoints();
        }

        public static Uri GetTSAUri(X509Certificate cert)
        {
            // GetExtensionValue returns the extension's outer octet string, or null when the
            // certificate has no such extension.
            Asn1OctetString val = cert.GetExtensionValue(new DerObjectIdentifier(ADOBE_AATL_TSA));
            if (val == null)
            {
                return null;
            }

            try
            {
                byte[] tmp = val.GetOctets();
                Asn1Object object1 = Asn1Object.FromByteArray(tmp); 

                // The payload may be wrapped in one more octet string; unwrapping it once lets
                // both layouts reach the sequence below.
                if (object1 is DerOctetString)
                {
                    DerOctetString octs = (DerOctetString)object1;
                    object1 = Asn1Object.FromByteArray(octs.GetOctets());
                }
                Asn1Sequence asn = Asn1Sequence.GetInstance(object1);
                // Element 1 of the sequence holds the address as a tagged general name; any decode
                // or Uri parse failure is caught and reported as null.
                return new Uri(GetStringFromGeneralName(asn[1].ToAsn1Object()));
            }
            catch
            {
                return null;

            }

        }

       private void ParseAccessDescriptions()
        {
            Asn1OctetString val = theCert.GetExtensionValue(X509Extensions.AuthorityInfoAccess);
            if (val == null)
            {
                return; // nothing to do
            }

            Asn1InputStream ain = new Asn1InputStream(val.GetOctetStream());

            AccessDescription[] descriptions =
               AuthorityInformationAccess.GetInstance(ain.ReadObject()).GetAccessDescriptions();

            foreach (AccessDescription description in descriptions)
            {

                // Access descriptions with methods other than CA issuers and OCSP are skipped.
                if (description.AccessMethod.Id == AccessDescription.IdADCAIssuers.Id)
                {
                    CAIsserCertUrls.Add(description.AccessLocation.Name.ToString());
                }
                else if (description.AccessMethod.Id == AccessDescription.IdADOcsp.Id)
                {
                    OCSPUrls.Add(description.AccessLocation.Name.ToString());
                }
            }
        }

        private void ParseCRLDistributionPoints()
        {
            Asn1OctetString val = theCert.GetExtensionValue(X509Extensions.CrlDistributionPoints);
            if (val == null)
            {
                return; // nothing to do
            }

            Asn1InputStream ain = new Asn1InputStream(val.GetOctetStream());
            DistributionPoint[] dp = CrlDistPoint.GetInstance(ain.ReadObject()).GetDistributionPoints();

            foreach (DistributionPoint d in dp)
            {
                // Every general name of every distribution point is appended, so a point listing
                // two names adds two entries.
                GeneralNames names = (GeneralNames)d.DistributionPointName.Name;
                foreach (GeneralName g in names.GetNames())
                {
                    CRLDistributionPointUrls.Add(g.Name.ToString());
                }
            }
        }

        private static string GetStringFromGeneralName(Asn1Object names)
        {
            // The tag is read implicitly (false), so its contents are taken directly as an octet
            // string and decoded with code page 1252.
            Asn1TaggedObject taggedObject = (Asn1TaggedObject)names;
            System.Text.Encoding ascii = System.Text.Encoding.GetEncoding(1252);
            return ascii.GetString(Asn1OctetString.GetInstance(taggedObject, false).GetOctets());
           
        }

    }
}
