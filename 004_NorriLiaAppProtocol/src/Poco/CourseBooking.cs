using System;
using System.Collections.Generic;

namespace NorriLia.Poco
{
	/// <summary>
	/// One lesson of a course in a calendar: the level taught in the half-hour slot and the
	/// students booked into it.
	/// </summary>
	public class CourseBooking
	{
		public string CourseId { get; set; }
		public string CourseName { get; set; }
		public DateTime DateTime { get; set; }
		public int HalfHour { get; set; }

		/// <summary>
		/// Minutes, the course's lesson length.
		/// </summary>
		public int Length { get; set; }
		public int Level { get; set; }
		public List<UserInfo> Users { get; set; }

		/// <summary>
		/// Counted like BookingInformation.Start: HalfHour 1 is midnight of DateTime's day.
		/// </summary>
		public DateTime Start
		{
			get { return DateTime.Date.AddMinutes((HalfHour - 1) * 30); }
		}
	}
}
