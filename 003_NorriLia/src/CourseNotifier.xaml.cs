/*
 * Polls the API once a minute for the signed-in user's bookings and shows a notifier window at the
 * bottom right of the work area listing those starting within 15 minutes. StartThread owns the
 * list of notified booking ids and Show passes it to the window. Closing through HideWindow or the
 * text click adds the shown ids to that list, so later polls skip them. Show reuses the static
 * instance and creates one only when it is null.
 */
namespace NorriLia {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using NorriLia.Net;
    using NorriLia.Net.Api;
    using NorriLia.Poco;

    /// <summary>
    /// Interaction logic for CourseNotifier.xaml
    /// </summary>
    public partial class CourseNotifier: Window {
        
        /// <summary>
        /// Closing sets this to null, so the next Show builds a new window.
        /// </summary>
        private static CourseNotifier inst = null;
        /// <summary>
        /// This is the same list object StartThread filters against, so ids added here take effect
        /// on the next poll.
        /// </summary>
        private List<int> lastNotifiedList;
        private static List<Booking> _Bookings;
        private static System.Threading.Thread _Thread;

        private CourseNotifier() {
            InitializeComponent();
        }

        internal static List<Booking> Bookings {
            get { return _Bookings; }
        }

        public static System.Threading.Thread Thread {
            get { return CourseNotifier._Thread; }
            set { CourseNotifier._Thread = value; }
        }

        /// <summary>
        /// Starts the background thread that polls my bookings every minute while someone is signed
        /// in and shows those starting within 15 minutes that were not shown yet.
        /// </summary>
        public static void StartThread() {
            // Each poll shares this list, and it is only read or changed inside dispatcher
            // callbacks.
            var lastNotifiedList = new List<int>();
            Thread = new System.Threading.Thread(delegate() {
                while (true) {
                    // While no one is signed in, no request is sent, but the loop keeps sleeping
                    // and checking.
                    if (!string.IsNullOrEmpty(ApiCommunicator.Username)) {
                        ApiCommunicator.SendRequest(new GetMyBookings(), delegate(GetMyBookings i) {
                            // The window and lastNotifiedList belong to the UI thread.
                            Application.Current.Dispatcher.BeginInvoke(new Action(delegate() {
                                var now = DateTime.Now;
                                // Example: at 10:00, bookings starting at 9:58, 10:10 and 10:20
                                // leave only 10:10, which is then dropped if its id was already
                                // notified.
                                var soon = i.Response
                                    .Where(y => y.Start >= now && y.Start <= now.AddMinutes(15))
                                    .Distinct(new BookingStartComparer())
                                    .Where(y => !lastNotifiedList.Contains(y.Id))
                                    .ToList();
                                if (soon.Count > 0) {
                                    Show(soon, lastNotifiedList);
                                }
                            }));
                        });
                    }
                    // The sleep starts right after the request is sent and does not wait for the
                    // response.
                    System.Threading.Thread.Sleep(60000);
                }
            });
            // As a background thread it does not keep the process running once the UI exits.
            Thread.IsBackground = true;
            Thread.Start();
        }

        internal static void Show(List<Booking> bookings, List<int> lastNotifiedList) {
            if (inst == null) {
                inst = new CourseNotifier();
            }
            _Bookings = bookings;
            inst.lastNotifiedList = lastNotifiedList;
            inst.Dispatcher.BeginInvoke(
                new System.Action(delegate() {
                    inst.courses.ItemsSource = bookings; 
                    CourseNotifier.inst.Show();
                })
            );
        }

        internal static void HideWindow() {
            if (inst != null) {
                // The shown ids are recorded before closing, so the next poll won't show these
                // bookings again.
                inst.lastNotifiedList.AddRange(
                    (inst.courses.ItemsSource as List<Booking>)
                        .Select(i => i.Id)
                );
                inst.Close();
                inst = null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            var rect = SystemParameters.WorkArea;
            // The height follows the list, and the window keeps to the work area's bottom right.
            this.Left = rect.Right - this.Width;
            // Example: a list 120 high gives a window 170 high, whose top is 170 above the work
            // area's bottom.
            this.Height = courses.ActualHeight + 50;
            this.Top = rect.Bottom - this.Height;
        }

        /// <summary>
        /// Clicking the text dismisses the window as HideWindow does: it records the ids, closes
        /// and clears the static instance.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e) {
            lastNotifiedList.AddRange(
                (inst.courses.ItemsSource as List<Booking>)
                    .Select(i => i.Id)
            );
            Close();
            inst = null;
        }

        /// <summary>
        /// The bottom edge stays fixed as the list resizes, and the top moves instead.
        /// </summary>
        private void courses_SizeChanged(object sender, SizeChangedEventArgs e) {
            this.Height = courses.ActualHeight + 50;
            this.Top = SystemParameters.WorkArea.Bottom - this.Height;
        }
    }
}
