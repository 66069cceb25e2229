using System;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// The signed-in teacher blocks a half-hour of his calendar.
	/// </summary>
	public class PostBlockedHour
	{
		public DateTime DateTime { get; set; }
		public int Halfhour { get; set; }
		public int TeacherId { get; set; }
	}
}
