/*
 * Names the four modes a calendar view can run in.
 */
namespace NorriLia.WPF.UI
{
	public enum CalendarMode
	{
		FreeHalfHoursEditing,
		JustShow,
		EditCourseBooking,
		Schedule
	}
}
