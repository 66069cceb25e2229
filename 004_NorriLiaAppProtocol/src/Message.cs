using System;
using System.Text;

namespace NorriLia.App.Protocol
{
    /// <summary>
    /// Base of every message. Each subclass needs MessageSignAttribute and a public parameterless
    /// constructor, so MessagesPool can find and create it.
    /// </summary>
    public abstract class Message
    {
        #region Message Members

        private string partnerHandle;

        /// <summary>
        /// Handle of the partner the message came from; set by MessagesPool.ParseMessages.
        /// </summary>
        public string PartnerHandle
        {
            get { return partnerHandle; }
            set { partnerHandle = value; }
        }

        #endregion

        #region Message implementation

        /// <summary>
        /// A message without fields sends an empty payload.
        /// </summary>
        public virtual string Serialize()
        {
            return "";
        }

        /// <summary>
        /// A message without fields has nothing to read.
        /// </summary>
        public virtual void Deserialize(string data)
        {
        }

        /// <summary>
        /// '|' separates messages and ';' fields, so free text travels as Base64 of its UTF-8 bytes.
        /// A null text is written as empty.
        /// </summary>
        protected static string EncodeText(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        protected static string DecodeText(string data)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(data));
        }

        #endregion
    }
}
