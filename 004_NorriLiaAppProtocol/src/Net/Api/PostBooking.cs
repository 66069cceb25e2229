using System;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Books me into a level of a course at a half-hour; answers my credit left with the teacher.
	/// </summary>
	public class PostBooking
	{
		public string CourseId { get; set; }
		public DateTime DateTime { get; set; }
		public int Halfhour { get; set; }
		public int Level { get; set; }
		public string Code { get; set; }
		public decimal Credit { get; set; }
	}
}
