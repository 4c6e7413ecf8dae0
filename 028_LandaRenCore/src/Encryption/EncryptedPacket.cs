/*
 * Holds the five byte arrays of an encrypted message and converts the whole object to and from XML
 * with XmlSerializer, which writes each byte array as base64 text.
 */
using System.IO;
using System.Xml.Serialization;

namespace LandaRen.Core.Encryption
{
    [System.Serializable]
    public class EncryptedPacket
    {
        public byte[] EncryptedSessionKey { get; set; }
        public byte[] EncryptedData { get; set; }
        public byte[] Iv { get; set; }
        public byte[] Hmac { get; set; }
        public byte[] Signature { get; set; }

        public string ToXml()
        {
            string xml = null;
            // Each call builds a new serializer; because output goes to a StringWriter, the XML
            // declaration reports UTF-16.
            var ser = new XmlSerializer(typeof(EncryptedPacket));
            using (StringWriter sww = new StringWriter())
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sww))
                {
                    ser.Serialize(writer, this);
                    xml = sww.ToString();
                }
            }

            return xml;
        }

        /// <summary>
        /// Reverses ToXml; malformed XML or a different root element makes Deserialize throw
        /// InvalidOperationException.
        /// </summary>
        public static EncryptedPacket FromXml(string xml)
        {
            EncryptedPacket packet = null;
            var ser = new XmlSerializer(typeof(EncryptedPacket));
            using (StringReader rdr = new StringReader(xml))
            {
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(rdr))
                {
                    packet = (EncryptedPacket) ser.Deserialize(reader);
                }
            }
            return packet;
        }
    }
}
