/*
 * Sends a ping under "PING" whose payload is a GUID string created by the constructor; Deserialize
 * overwrites it with the received text.
 */
using System;

namespace NorriLia.App.Protocol
{
    [MessageSign("PING")]
    public class Ping : Message
	{
		#region Message Members
		
		private string uniqueId;

		public Ping()
		{
			UniqueId = Guid.NewGuid().ToString();
		}

		public string UniqueId
		{
			get { return uniqueId; }
			private set { uniqueId = value; }
		}

		#endregion

		#region Message implementation

		public override string Serialize()
		{
			return UniqueId;


		}

		public override void Deserialize(string data)
		{
			UniqueId = data;
		}

		#endregion
	}
}
