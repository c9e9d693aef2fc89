/*
 * Turns the "TypeName&xml" text made by MessageSerializer back into a Message. It returns null for
 * empty input, a wrong separator count or a type name that does not resolve to a concrete Message
 * subclass, then parses the XML part with an XmlSerializer built for that type. A parsed reply
 * whose error is set is thrown as MessageErrorException carrying the message.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace GenericServer
{
	public class MessageErrorException : Exception
	{
		public Message msg;

		public MessageErrorException (string message, Message msg) : base (message)
		{
			this.msg = msg;
		}
	}

	public class MessageDeserializer
	{
		public MessageDeserializer ()
		{
		}

		public static Message deserialize (string str)
		{
			if (str == null || str.Length == 0) {
				return null;
			}
			string[] splittedMessage = str.Split (new char[] { '&' });
			// Exactly one '&' gives two parts; none or several return null.
			if (splittedMessage.Length != 2) {
				return null;
			}
			Type messageType = Type.GetType (splittedMessage [0]);
			if (messageType == null || messageType.IsAbstract || !typeof(Message).IsAssignableFrom (messageType)) {
				return null;
			}
			XmlSerializer xmlSerializer = new XmlSerializer (messageType);
			MemoryStream memoryStream = new MemoryStream (StringToUTF8ByteArray (splittedMessage [1]));
			Message result = (Message)xmlSerializer.Deserialize (memoryStream);
			if (result.getError () != null) {
				throw new MessageErrorException (result.getError (), result);
			}
			return result;
		}

        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {

            return new UTF8Encoding().GetBytes(pXmlString);

        }
    }
}
