namespace NorriLia.Net.Api
{
	/// <summary>
	/// My balance with a teacher.
	/// </summary>
	public class GetCredit
	{
		public int TeacherId { get; set; }
		public decimal Credit { get; set; }
	}
}
