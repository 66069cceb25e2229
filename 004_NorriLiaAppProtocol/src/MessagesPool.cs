using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorriLia.App.Protocol
{
	/// <summary>
	/// Provides attribute for messages
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	class MessageSignAttribute : System.Attribute
	{
		private string sign;

		/// <summary>
		/// A sign that identifies the message
		/// </summary>
		public string Sign
		{
			get { return sign; }
			set { sign = value; }
		}

		/// <summary>
		/// Creates a new instance of MessageSignAttribute.
		/// </summary>
		/// <param name="sign">A sign that identifies the message.</param>
		public MessageSignAttribute(string sign)
		{
			Sign = sign;
		}
	}

	/// <summary>
	/// Keeps a list of messages and creation methods.
	/// </summary>
	public static class MessagesPool
	{
		static Dictionary<string, Type> messageTypes;
		static Dictionary<Type, string> messageSigns;

		/// <summary>
		/// Every Message subclass in this assembly must carry MessageSignAttribute, or type
		/// initialization fails. Two classes sharing a sign make Add throw on the duplicate key.
		/// </summary>
		static MessagesPool()
		{
			messageTypes = new Dictionary<string, Type>();
			messageSigns = new Dictionary<Type, string>();
			foreach (var type in typeof(MessagesPool).Assembly.GetTypes().Where(i => i.IsSubclassOf(typeof(Message))))
			{
				object[] attribs = type.GetCustomAttributes(typeof(MessageSignAttribute), false);
				if (attribs != null && attribs.Length > 0)
				{
					MessageSignAttribute attrib = attribs.First() as MessageSignAttribute;
					messageTypes.Add(attrib.Sign, type);
					messageSigns.Add(type, attrib.Sign);
				}
				else throw new ArgumentException("There is a message without MessageSignAttribute.");
			}
		}

		/// <summary>
		/// Parses serialized string into Messages
		/// </summary>
		/// <param name="data">Serialized data</param>
		/// <param name="partnerHandle">Handle of the partner the data came from</param>
		/// <returns>List of the parsed message objects.</returns>
		public static List<Message> ParseMessages(string data, string partnerHandle)
		{
			// '|' separates messages, so no payload may contain '|'. Blank pieces, such as the one
			// after a trailing '|', are skipped.
			string[] messages = data.Split(new char[] { '|' });
			List<Message> resultMessages = new List<Message>();

			foreach (string message in messages)
			{
				if (string.IsNullOrWhiteSpace(message)) continue;

				int spaceIndex = message.IndexOf(' ');
				// The tag is the text before the first space; a message with no space is all tag
				// and gets an empty payload.
				string messageKey = message.Substring(0, spaceIndex != -1 ? spaceIndex : message.Length); // first word
				if (!messageTypes.ContainsKey(messageKey))
				{
					// Unknown tags stop parsing the whole batch, so messages already read in this
					// call are lost.
					throw new InvalidOperationException("The received message not found. Are you using the newest version?");
				}
				// Each message type needs a public parameterless constructor for this.
				Message messageObject = Activator.CreateInstance(messageTypes[messageKey]) as Message;
				int startIndex = spaceIndex != -1 ? spaceIndex + 1 : message.Length;
				messageObject.Deserialize(message.Substring(startIndex, message.Length - startIndex));
				messageObject.PartnerHandle = partnerHandle;
				resultMessages.Add(messageObject);
			}
			return resultMessages;
		}

		/// <summary>
		/// Serializes a message into a string for sending message to others.
		/// </summary>
		/// <param name="msg">A message object to construct</param>
		/// <returns>String result of serializing passed message object.</returns>
		public static string ConstructMessage(Message msg)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(messageSigns[msg.GetType()]);
			builder.Append(' ');
			builder.Append(msg.Serialize());
			return builder.ToString();
		}
	}
}
