namespace NorriLia.Net.Api
{
	/// <summary>
	/// Tells the service I asked a teacher to refund my credit.
	/// </summary>
	public class PostRefundRequest
	{
		public int TeacherId { get; set; }
	}
}
