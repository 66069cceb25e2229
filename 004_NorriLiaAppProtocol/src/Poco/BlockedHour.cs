using System;

namespace NorriLia.Poco
{
	/// <summary>
	/// A half-hour the teacher took out of his calendar on one day.
	/// </summary>
	public class BlockedHour
	{
		public DateTime Date { get; set; }
		public int HalfHour { get; set; }
	}
}
