/*
 * Answers an invitation with just the session name, sent unchanged as the whole payload under
 * "INV_ACCEPTED", so Serialize and Deserialize copy the string both ways.
 */
namespace NorriLia.App.Protocol
{
    [MessageSign("INV_ACCEPTED")]
    public class InvitationAccepted : Message
    {
		#region Message Members
		
		private string sessionName;

		public string SessionName
		{
			get { return sessionName; }
			set { sessionName = value; }
		}

		#endregion

		#region Message implementation

		public override void Deserialize(string data)
		{
			SessionName = data;
		}

		public override string Serialize()
		{
			return SessionName;
		}
		#endregion
	}
}
