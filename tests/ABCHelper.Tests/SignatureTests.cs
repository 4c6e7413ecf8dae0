using System;
using System.Collections;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Xunit;

namespace ABCHelper.Tests
{
    public class SignatureTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SignatureTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        /// <summary>
        /// A file with one signature dictionary whose /Contents holds a CMS signature, by a
        /// self-signed certificate, of all bytes outside the hex string, as a PDF signature has.
        /// </summary>
        private static string SignedFile(out int nSignedByte)
        {
            RsaKeyPairGenerator kpg = new RsaKeyPairGenerator();
            kpg.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair kp = kpg.GenerateKeyPair();
            X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
            cg.SetSerialNumber(BigInteger.One);
            cg.SetIssuerDN(new X509Name("CN=Signer"));
            cg.SetSubjectDN(new X509Name("CN=Signer"));
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
            cg.SetPublicKey(kp.Public);
            X509Certificate cert = cg.Generate(new Asn1SignatureFactory("SHA256WithRSA", kp.Private));

            const int hexLen = 8192;
            string head = "%PDF-1.4\n1 0 obj << /Type /Sig /ByteRange [0 {0,6} {1,6} {2,6}] /Contents ";
            string tail = " >>\nendobj\n%%EOF\n";
            int b = string.Format(head, 0, 0, 0).Length, c = b + hexLen + 2;
            head = string.Format(head, b, c, tail.Length);
            byte[] signed = Encoding.ASCII.GetBytes(head + tail);

            CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
            gen.AddSigner(kp.Private, cert, CmsSignedDataGenerator.DigestSha256);
            gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList { cert })));
            byte[] cms = gen.Generate(new CmsProcessableByteArray(signed), false).GetEncoded();

            nSignedByte = head.IndexOf("/Sig");
            return head + "<" + Hex.ToHexString(cms).PadRight(hexLen, '0') + ">" + tail;
        }

        [Fact]
        public void SignatureHoldsUntilASignedByteChanges()
        {
            int nSignedByte;
            string file = SignedFile(out nSignedByte);
            CABCHelperData data = new CABCHelperData();
            data.SetLogFilePath(Path.Combine(m_Dir, "log.htm"));
            data.m_cmdSet.m_sSrcDocFile = Path.Combine(m_Dir, "signed.pdf");

            File.WriteAllText(data.m_cmdSet.m_sSrcDocFile, file, Encoding.ASCII);
            Assert.True(new CABCSignatureValidator().ValidateSignatures(null, data));

            File.WriteAllText(data.m_cmdSet.m_sSrcDocFile, file.Remove(nSignedByte + 1, 1).Insert(nSignedByte + 1, "T"), Encoding.ASCII);
            Assert.False(new CABCSignatureValidator().ValidateSignatures(null, data));

            string log = File.ReadAllText(Path.Combine(m_Dir, "log.htm"));
            Assert.Contains("Signature 1 is valid. Signer: CN=Signer", log);
            Assert.Contains("Signature 1 is NOT valid.", log);
        }
    }
}
