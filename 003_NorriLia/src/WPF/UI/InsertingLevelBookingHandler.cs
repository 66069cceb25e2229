/*
 * Callback signatures for course bookings: inserting pairs BookingInformation with a Course, while
 * inserted, removed and all-removed callbacks each carry a CourseBooking.
 */
using NorriLia.Poco;

namespace NorriLia.WPF.UI
{
	public delegate void InsertingLevelBookingHandler (BookingInformation booking, Course course);
	public delegate void LevelBookingInserted (BookingInformation booking, CourseBooking courseBooking);
	public delegate void LevelBookingRemoved (CourseBooking courseBooking);

	public delegate void AllCourseBookingsRemoved (CourseBooking booking);
}
