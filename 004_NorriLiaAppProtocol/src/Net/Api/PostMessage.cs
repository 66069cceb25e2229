namespace NorriLia.Net.Api
{
	/// <summary>
	/// A message the service passes on to another user.
	/// </summary>
	public class PostMessage
	{
		public string Message { get; set; }
		public long TargetUserId { get; set; }
	}
}
