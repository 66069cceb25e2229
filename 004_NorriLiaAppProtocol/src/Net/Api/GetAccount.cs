using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Signs in: answers the account of ApiCommunicator.Username.
	/// </summary>
	public class GetAccount
	{
		public UserInfo Response { get; set; }
	}
}
