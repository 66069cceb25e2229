using System;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// The teacher cancels a lesson of his course for every student in it.
	/// </summary>
	public class DeleteBookingAll
	{
		public int UserId { get; set; }
		public DateTime DateTime { get; set; }
		public int Halfhour { get; set; }
		public string CourseId { get; set; }
	}
}
