/*
 * Loads the current user's bookings across all courses when the window is built and shows those
 * marked as the user's own in a calendar, which scrolls to the present once loaded.
 */
using System;
using System.Collections.Generic;
using NorriLia.Net;
using NorriLia.Poco;
using NorriLia.Net.Api;
using System.Windows;
using System.Globalization;

namespace NorriLia.WPF.Windows
{
    public partial class CalendarWindow : System.Windows.Window
    {
        public CalendarWindow()
        {
            InitializeComponent();

			var apiGetMyBookings = new GetMyBookings();

			Action<GetMyBookings> respOk = (i) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					foreach (var booking in i.Response)
					{
						if (!booking.IsMyBooking)
						{
						    continue;
						}

					    // The course id becomes an invariant-culture string and each booking gets
					    // an empty user list; the calendar is redrawn after every add.
					    calendar.Bookings.Add(new CourseBooking { CourseName = booking.CourseName, CourseId = booking.CourseId.ToString(CultureInfo.InvariantCulture), DateTime = booking.DateTime, HalfHour = booking.HalfHour, Length = booking.CourseLength, Level = booking.Level, Users = new List<UserInfo>() });
					    calendar.UpdateBookings();
					}
				}));
			};

			ApiCommunicator.SendRequest(apiGetMyBookings, respOk, null);

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            calendar.ScrollTo(DateTime.Now);
        }
    }
}
