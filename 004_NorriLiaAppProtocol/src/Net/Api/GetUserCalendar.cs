using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// A teacher's calendar; UserId 0 asks for my own.
	/// </summary>
	public class GetUserCalendar
	{
		public int UserId { get; set; }
		public UserCalendar Response { get; set; }
	}

	public class UserCalendar
	{
		/// <summary>
		/// The id of the signed-in user, so the calendar can tell his bookings.
		/// </summary>
		public int MyUid { get; set; }
		public UserInfo TeacherInfo { get; set; }
		public List<TimeUnit> TeacherHours { get; set; }
		public List<CourseBooking> Bookings { get; set; }
		public List<BlockedHour> Blockings { get; set; }
	}
}
