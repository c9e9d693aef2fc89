/*
 * Writes a message as its full type name, an '&', and the XML that XmlSerializer produces for its
 * runtime type, the form MessageDeserializer splits back apart.
 */
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace GenericServer
{
	public class MessageSerializer
	{
		public MessageSerializer ()
		{
		}

		public static string serialize (Message msg)
		{
			string str;
			MemoryStream dataStream = new MemoryStream ();
            XmlSerializer serializer = new XmlSerializer(msg.GetType());
            XmlTextWriter xmlTextWriter = new XmlTextWriter(dataStream, Encoding.UTF8);
            serializer.Serialize(xmlTextWriter, msg);
            str = UTF8ByteArrayToString(dataStream.ToArray());
			// Concatenating a Type uses its ToString, the namespace-qualified name without the
			// assembly.
			return msg.GetType () + "&" + str;
		}

        private static string UTF8ByteArrayToString(byte[] characters) {

            return new UTF8Encoding().GetString(characters);
        }
	}
}
