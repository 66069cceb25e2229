using System;

namespace NorriLia.Poco
{
	/// <summary>
	/// A row of my bookings: a lesson I booked (IsMyBooking) or one booked in a course I teach.
	/// </summary>
	public class Booking
	{
		public int Id { get; set; }
		public int CourseId { get; set; }
		public string CourseName { get; set; }
		public DateTime DateTime { get; set; }
		public int HalfHour { get; set; }
		public int CourseLength { get; set; }
		public int Level { get; set; }
		public bool IsMyBooking { get; set; }

		public DateTime Start
		{
			get { return DateTime.Date.AddMinutes((HalfHour - 1) * 30); }
		}
	}
}
