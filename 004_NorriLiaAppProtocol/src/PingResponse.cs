/*
 * Carries an id string under the "PINGRESP" sign; the whole payload is the id, copied unchanged by
 * Serialize and Deserialize.
 */
namespace NorriLia.App.Protocol
{
    [MessageSign("PINGRESP")]
    public class PingResponse : Message
    {
		#region Message Members
		
		private string uniqueId;

		public string UniqueId
		{
			get { return uniqueId; }
			set { uniqueId = value; }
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
