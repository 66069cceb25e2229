/*
 * Shows the current user's calendar and sends the user's edits to it back to the API. The
 * constructor requests the calendar and, on the UI thread, copies the free hours, bookings and
 * blocked hours into the calendar control. It then stores the returned user id and refreshes the
 * control. The calendar's events for adding or removing a blocked hour, and for removing all
 * bookings of a course, each build a request from the event data and send it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Rennorel.I18n;
using NorriLia.Net;
using NorriLia.Net.Api;
using NorriLia.Poco;
using RestSharp;

namespace NorriLia.WPF.Windows {
   /// <summary>
   /// Interaction logic for Schedule.xaml
   /// </summary>
   public partial class Schedule : Window {
      /// <summary>
      /// Holds the user id from the calendar response. Until that response arrives it is 0, so
      /// blocked-hour requests sent before then carry TeacherId 0.
      /// </summary>
      private int myUid = 0;
      public Schedule() {
         InitializeComponent();

         // --- GET THE USER CALENDAR ---
         var call = new GetUserCalendar { UserId = 0 };
         ApiCommunicator.SendRequest<GetUserCalendar>(call, delegate(GetUserCalendar i) {
            Dispatcher.BeginInvoke(new Action(delegate() {
               calendar.MyUid = i.Response.MyUid;
               foreach (var free in i.Response.TeacherHours) {
                  calendar.FreeHours.Add(free);
               }
               foreach (var booking in i.Response.Bookings) {
                  calendar.Bookings.Add(booking);
               }
               foreach (var blocked in i.Response.Blockings) {
                  calendar.BlockedHours.Add(blocked);
               }
               // The refresh calls come after all three lists are filled, so the control redraws
               // from the complete data.
               myUid = i.Response.MyUid;
               calendar.UpdateFreeHours();
               calendar.UpdateBookings();
            }));
         });
      }

      private void calendar_InsertingBlockedHour(BlockedHour blockedHour) {
         var post = new PostBlockedHour {
            DateTime = blockedHour.Date,
            Halfhour = blockedHour.HalfHour,
            TeacherId = myUid
         };
         // Success needs no action. A failure only shows an error message and makes no change to
         // the calendar control.
         ApiCommunicator.SendRequest<PostBlockedHour>(post, delegate(PostBlockedHour i) {
         }, delegate(IRestResponse i) {
            MessageBox.Show(T._("Error while saving."));
         });
      }

      private void calendar_RemovingBlockedHour(BlockedHour blockedHour) {
         var post = new DeleteBlockedHour {
            DateTime = blockedHour.Date,
            Halfhour = blockedHour.HalfHour,
            TeacherId = myUid
         };
         ApiCommunicator.SendRequest<DeleteBlockedHour>(post, delegate(DeleteBlockedHour i) {
         }, delegate(IRestResponse i) {
            MessageBox.Show(T._("Error while saving."));
         });
      }

      private void calendar_AllCourseBookingsRemoved(CourseBooking booking) {
         var post = new DeleteBookingAll();
         // Each iteration overwrites UserId, so the last user in the list decides the value, and a
         // user without an id gives -1. With no users, UserId keeps its default.
         foreach (var user in booking.Users) {
            post.UserId = user.UserId.HasValue ? user.UserId.Value : -1;
         }
         post.DateTime = booking.DateTime;
         post.Halfhour = booking.HalfHour;
         post.CourseId = booking.CourseId;
         ApiCommunicator.SendRequest<DeleteBookingAll>(post, delegate(DeleteBookingAll i) {
         });
      }

      private bool calendar_RemovingBooking(CourseBooking booking) {
         // Returns false when the user answers Yes and true when the user answers No.
         var msgBox = MessageBox.Show(T._("Are you sure?"), "", MessageBoxButton.YesNo);
         if (msgBox == MessageBoxResult.Yes) {
            return false;
         }
         else {
            return true;
         }
      }

      private void Button_Click(object sender, RoutedEventArgs e) {
         this.Close();
      }

      private void Window_Loaded(object sender, RoutedEventArgs e) {
         // Runs once the window has loaded, so the calendar opens scrolled to the current time.
         calendar.ScrollTo(DateTime.Now);
      }
   }
}
