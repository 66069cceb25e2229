using System;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Takes me out of a booked level; answers my credit with the teacher.
	/// </summary>
	public class DeleteBooking
	{
		public string CourseId { get; set; }
		public DateTime DateTime { get; set; }
		public int Halfhour { get; set; }
		public int Level { get; set; }
		public decimal Credit { get; set; }
	}
}
