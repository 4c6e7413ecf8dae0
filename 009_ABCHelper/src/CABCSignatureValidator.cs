using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using WebAlvetor.ABCpdf12;

namespace ABCHelper
{
    /// <summary>
    /// Checks the digital signatures of a PDF file against the bytes they sign.
    /// </summary>
    public class CABCSignatureValidator
    {
        public CABCSignatureValidator()
        {
        }

        /// <summary>
        /// Checks every signature of the source file the document was read from: the bytes of its
        /// /ByteRange must match the CMS signature in /Contents. A signature that does not reach the
        /// end of the file is reported as followed by later changes. Each result is logged; returns
        /// true when every signature holds.
        /// </summary>
        public bool ValidateSignatures(Doc doc, CABCHelperData data)
        {
            string sMsg;
            string sFile = data.m_cmdSet.m_sSrcDocFile;
            byte[] bytes = File.ReadAllBytes(sFile);
            // ISO-8859-1 maps each byte to one character, so string positions are byte offsets.
            string sText = Encoding.GetEncoding(28591).GetString(bytes);
            MatchCollection ranges = Regex.Matches(sText, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]");

            sMsg = "ValidateSignatures(): " + ranges.Count.ToString() + " signature(s) in '" + sFile + "'";
            data.SpannedMsgToLog(ref sMsg);

            bool bAllValid = true;
            int nSig = 0;
            foreach (Match m in ranges)
            {
                nSig += 1;
                int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[2].Value);
                int c = int.Parse(m.Groups[3].Value), d = int.Parse(m.Groups[4].Value);
                bool bValid = false;
                string sSigner = "";
                try
                {
                    // The signature is the hex string that lies between the two signed ranges.
                    string sHex = sText.Substring(a + b, c - (a + b)).Trim().TrimStart('<').TrimEnd('>');
                    byte[] signed = new byte[b + d];
                    Array.Copy(bytes, a, signed, 0, b);
                    Array.Copy(bytes, c, signed, b, d);

                    CmsSignedData cms = new CmsSignedData(new CmsProcessableByteArray(signed), Hex.Decode(sHex));
                    foreach (SignerInformation signer in cms.GetSignerInfos().GetSigners())
                    {
                        bValid = false;
                        foreach (X509Certificate cert in cms.GetCertificates("Collection").GetMatches(signer.SignerID))
                        {
                            sSigner = cert.SubjectDN.ToString();
                            bValid = signer.Verify(cert);
                        }
                        if (!bValid)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    sSigner = "(" + ex.Message + ")";
                    bValid = false;
                }

                if (bValid)
                {
                    sMsg = "Signature " + nSig.ToString() + " is valid. Signer: " + sSigner;
                    data.SpannedMsgToLog(ref sMsg);
                    if (c + d != bytes.Length)
                    {
                        sMsg = "Signature " + nSig.ToString() + " covers " + (c + d).ToString() + " of " + bytes.Length.ToString() + " bytes: the document was changed after signing.";
                        data.WarningMsgToLog(ref sMsg);
                    }
                }
                else
                {
                    sMsg = "Signature " + nSig.ToString() + " is NOT valid. Signer: " + sSigner;
                    data.ErrorMsgToLog(ref sMsg);
                    bAllValid = false;
                }
            }
            return bAllValid;
        }
    }
}
