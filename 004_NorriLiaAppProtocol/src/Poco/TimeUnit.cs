using System;

namespace NorriLia.Poco
{
	/// <summary>
	/// A teacher's free half-hour, repeated every week. HalfHour counts 1..48 from midnight.
	/// </summary>
	public class TimeUnit
	{
		public DayOfWeek Day { get; set; }
		public int HalfHour { get; set; }
	}
}
