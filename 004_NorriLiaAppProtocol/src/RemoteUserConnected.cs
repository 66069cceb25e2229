/*
 * Reports a user handle under the "REMOTEUSERCONN" sign; the payload is the handle alone, so an
 * empty payload deserializes to an empty string.
 */
namespace NorriLia.App.Protocol
{
    [MessageSign("REMOTEUSERCONN")]
    public class RemoteUserConnected : Message
    {
		#region Message Members
		
		private string userHandle;

		/// <summary>
		/// userHandle
		/// </summary>
		public string UserHandle
		{
			get { return userHandle; }
			set { userHandle = value; }
		}


		#endregion

		#region Message implementation

		public override string Serialize()
		{
			return UserHandle;
		}

		public override void Deserialize(string data)
		{
			UserHandle = data;
		}

		#endregion

	}
}
