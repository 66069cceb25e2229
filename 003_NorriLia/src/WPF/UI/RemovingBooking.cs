/*
 * Callback on removing a CourseBooking that returns a bool result.
 */
using System.Windows;
using NorriLia.Poco;

namespace NorriLia.WPF.UI
{
	public delegate bool RemovingBooking (CourseBooking booking);
}
