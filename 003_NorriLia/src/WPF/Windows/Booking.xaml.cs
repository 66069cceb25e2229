/*
 * Lets a user book and cancel course levels in a teacher's calendar, keeping the calendar control,
 * the level combo box and the credit display in step with server answers. The constructor sets the
 * panels and calendar mode from the course type and active state, then loads the credit (paid
 * courses) and the teacher's calendar asynchronously. Each server callback shown here reaches the
 * UI thread through Dispatcher.BeginInvoke. Calendar events drive the rest: the inserting handler
 * checks the booking and picks a level, while the inserted and removed handlers send the change to
 * the server and undo it locally when the server refuses. The myUid field, set from the calendar
 * response, is how the window picks out the current user's bookings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorriLia.Net;
using NorriLia.Net.Api;
using NorriLia.WPF.UI;
using CalendarMode = NorriLia.WPF.UI.CalendarMode;
using RestSharp;
using System.Diagnostics;
using Rennorel.I18n;

namespace NorriLia.WPF.Windows
{
	/// <summary>
	/// Interaction logic for Booking.xaml
	/// </summary>
	public partial class Booking : Window
	{
		/// <summary>
		/// Backing store for Credit, default 0; it is replaced by the server's balance after the
		/// credit, booking and removal responses, and paid bookings are checked against it before
		/// they are inserted.
		/// </summary>
		public static readonly DependencyProperty CreditProperty = DependencyProperty.Register("Credit", typeof(decimal), typeof(Booking), new PropertyMetadata(0.0m));
		public decimal Credit
		{
			get { return (decimal)GetValue(CreditProperty); }
		    set { SetValue(CreditProperty, value); }
		}

		private readonly NorriLia.Poco.Course course;
		/// <summary>
		/// Index 0 is the automatic choice "-" (Level -1), followed by levels 1 to LevelsCount; the
		/// list is given to cbLevels only once the calendar has loaded.
		/// </summary>
		private readonly ObservableCollection<LevelItem> levels = new ObservableCollection<LevelItem>();
		private readonly List<int> levelsToEnable = new List<int>();

		/// <summary>
		/// Current user's id, known only after the calendar response; used to pick out which
		/// bookings in this course belong to the user.
		/// </summary>
		private int myUid;

		public Booking(NorriLia.Poco.Course course)
		{
			InitializeComponent();

			this.course = course;
		    calendar.Course = this.course; 

			if (!this.course.IsActive)
			{
				txtActiveInfo.Visibility = System.Windows.Visibility.Visible;
			}

			if (this.course.HasTrialLevel)
			{
				cbIncludeTrial.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				cbIncludeTrial.Visibility = System.Windows.Visibility.Collapsed;
			}

		    // A paid course starts read-only and becomes editable, when active, only after the credit
		    // request succeeds; if it fails the window closes, so no booking can be made without a
		    // known balance.
		    if (this.course.Type == "PAYPAL")
		    {
		        calendar.Mode = CalendarMode.JustShow;

		        panCredit.Visibility = System.Windows.Visibility.Visible;
                panCode.Visibility = System.Windows.Visibility.Hidden;
                
		        txtPricePerLevel.Text = this.course.PricePerLevel.ToString(); 

		        if (!this.course.IsActive)
		        {
		            // An inactive paid course also hides the buy button; respOk then keeps the
		            // calendar in JustShow mode for it.
		            btnBuyCredit.Visibility = System.Windows.Visibility.Hidden;
		        }

                var apiGetCredit = new GetCredit
		        {
		            TeacherId = course.TeacherId	
		        };

		        Action<GetCredit> respOk = (i) =>
		            {
		                Dispatcher.BeginInvoke(new Action(() =>
		                    {
		                        Credit = i.Credit;
		                        calendar.Mode = this.course.IsActive ? CalendarMode.EditCourseBooking : CalendarMode.JustShow;
		                    }));
		            };

		        Action<IRestResponse> respError = (i) =>
		            {
		                Dispatcher.BeginInvoke(new Action(() =>
		                    {
		                        Credit = 0;
		                        MessageBox.Show(T._("Error"));

		                        Close();
		                    }));
		            };

		        ApiCommunicator.SendRequest(apiGetCredit, respOk, respError);
                
		    }
            else if (this.course.Type == "CODE")
            {
              
                if (!this.course.IsActive)
                {
                    calendar.Mode = CalendarMode.JustShow;
                }
                panCredit.Visibility = System.Windows.Visibility.Collapsed;
                panCode.Visibility = System.Windows.Visibility.Visible;
            }
		    else
		    {
                if (!this.course.IsActive)
                {
                    calendar.Mode = CalendarMode.JustShow;
                }

		        panCode.Visibility = System.Windows.Visibility.Collapsed;
		        panCredit.Visibility = Visibility.Collapsed;
		    }

            levels.Add(new LevelItem() { Level = -1, LevelText = "-" });
            // The loop starts at 0 but skips it, so the trial level 0 can never be chosen
            // explicitly; for example, LevelsCount 3 gives the items -1, 1, 2, 3.
            for (int i = 0; i <= course.LevelsCount; i++)
			{
			    if (i == 0)
			    {
			        continue;
			    }

				levels.Add(new LevelItem() { Level = i, LevelText = "Level" });
			}

			cbLevels.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

			var apiGetUserCalendar = new GetUserCalendar
			{
				UserId = this.course.TeacherId
			};

			Action<GetUserCalendar> calendarOk = (i) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					// The calendar and this window both need the id to recognise the user's own
					// bookings.
					calendar.MyUid = i.Response.MyUid;
					myUid = i.Response.MyUid;

					foreach (var timeUnit in i.Response.TeacherHours)
					{
						calendar.FreeHours.Add(timeUnit);
					}

					calendar.UpdateFreeHours();

					foreach (var courseBooking in i.Response.Bookings)
					{
						courseBooking.CourseName = "";
						calendar.Bookings.Add(courseBooking);
					}


                    // Once the user holds any booking in this course, the first level is already
                    // settled, so the trial choice is locked.
                    if (calendar.Bookings.Where(y => y.CourseId == course.Id && y.Users.Any(u => u.UserId == myUid)).Any())
                    {
                        cbIncludeTrial.IsEnabled = false;
                    }


					foreach (var blockedHour in i.Response.Blockings)
					{
						calendar.BlockedHours.Add(blockedHour);
					}

					calendar.UpdateBookings();

					// The level list is assigned only now, so no level can be chosen before the
					// bookings are known; index 0 selects the automatic level.
					cbLevels.ItemsSource = levels;
					cbLevels.SelectedIndex = 0;

					// Matches the teacher's zone by system time zone id; when no zone matches, the
					// timezone row is hidden by giving it zero height.
					var teacherZones = TimeZoneInfo.GetSystemTimeZones().Where(y => y.Id == i.Response.TeacherInfo.Timezone);
					if (teacherZones.Any())
					{
						txtTimezone.Text = teacherZones.First().DisplayName;
					}
					else
					{
						firstRow.Height = new GridLength(0);
					}
				}));
			};

			// Without the calendar there are no levels to book, so the window closes.
			Action<IRestResponse> calendarError = (i) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					MessageBox.Show(T._("Error"));
					Close();
				}));
			};

			ApiCommunicator.SendRequest(apiGetUserCalendar, calendarOk, calendarError);

		}

		private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
		}

		private void btnBook_Click(object sender, RoutedEventArgs e)
		{
		}

		private void calendar_InsertingLevelBooking(BookingInformation booking, NorriLia.Poco.Course course)
		{
		    // A code course needs a non-empty code before any insert; whether the code is correct
		    // is decided by the server, which answers bad_code.
		    if (this.course.Type == "CODE")
		    {

                if (string.IsNullOrWhiteSpace(txtCode.Text))
                {
                    MessageBox.Show(T._("This course is protected by a code. Enter it before you start."));
                    booking.Stop = true;
                    return;
                }
		    }

		    // Rejects slots that start within SignInTimeLimit minutes; for example, start 10:30,
		    // now 10:00 and limit 60 give 30 < 60, so the insert stops.
		    if ((booking.Start - DateTime.Now).TotalMinutes < this.course.SignInTimeLimit)
		    {
		        MessageBox.Show(String.Format(T._("It is too late to book. You have to book the hour more than {0} minutes before it starts."), this.course.SignInTimeLimit));
    	        booking.Stop = true;
    		    return;
		    }
            
		    // && binds tighter than ||, so this reads (enough credit AND PAYPAL) OR FREE OR CODE;
		    // a paid course with Credit 10 and PricePerLevel 12 goes to the not-enough-credit
		    // branch, and so does any other course type.
		    if (Credit - this.course.PricePerLevel >= 0 && this.course.Type == "PAYPAL" || this.course.Type == "FREE" || this.course.Type == "CODE")
		    {
		        // Lazy query over the user's bookings in this course, evaluated again by each Any
		        // and Max below.
		        IEnumerable<NorriLia.Poco.CourseBooking> myBookingsInCourse =
		            calendar.Bookings.Where(
		                i => i.CourseId == this.course.Id && i.Users.Select(y => y.UserId).Contains(myUid));

		        var level = cbLevels.SelectedItem as LevelItem;

		        // Automatic choice: book the level after the highest one already booked.
		        if (level.Level == -1)
		        {
		            if (myBookingsInCourse.Any())
		            {
		                // For example, booked levels 1 and 2 with LevelsCount 5 give maxLevel 2
		                // and LevelNumber 3; a maxLevel of 5 stops the insert because no level is
		                // left.
		                int maxLevel = myBookingsInCourse.Max(i => i.Level);
		                if (maxLevel < this.course.LevelsCount)
		                {
		                    booking.LevelNumber = ++maxLevel;
		                }
		                else
		                {
		                    booking.Stop = true;
		                }
		            }
		            else
		            {
		                // First booking in the course: level 0 only when the course has a trial
		                // level and the box is checked, otherwise level 1.
		                booking.LevelNumber = this.course.HasTrialLevel && cbIncludeTrial.IsChecked == true ? 0 : 1;
		            }
		            return;
		        }
		        else
		        {
		            // An explicit level needs an existing booking in the course, and only levels
		            // up to the highest booked one are accepted; for example, maxLevel 2 allows 1
		            // or 2 but not 3.
		            if (!myBookingsInCourse.Any())
		            {
		                booking.Stop = true;
		                return;
		            }

		            int maxLevel = myBookingsInCourse.Max(i => i.Level);
		            if (level.Level <= maxLevel)
		            {
		                booking.LevelNumber = level.Level;
		                // Puts the combo back on the automatic choice after each explicit booking.
		                cbLevels.SelectedIndex = 0;
		            }
		            else
		            {
		                booking.Stop = true;
		            }
		            return;
		        }
		    }
		    else
		    {
		        ShowNotEnoughCreditMessage();
		        booking.Stop = true;
		    }
            
		}

		private void calendar_LevelBookingInserted(BookingInformation booking, NorriLia.Poco.CourseBooking courseBooking)
		{
			// The slot is already in the calendar when this runs; the progress bar stays visible
			// until the server answers.
			pgNetworkActivity.Visibility = System.Windows.Visibility.Visible;

			var apiPostBooking = new PostBooking();
			apiPostBooking.CourseId = course.Id;
			apiPostBooking.DateTime = courseBooking.DateTime;
			apiPostBooking.Halfhour = courseBooking.HalfHour;
			apiPostBooking.Level = courseBooking.Level;
            // The code box is sent for every course type, including when it was never filled.
            apiPostBooking.Code = txtCode.Text;

			Action<PostBooking> respOk = (i) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					// The server's answer carries the new balance after the charge.
					Credit = i.Credit;

                    // The user now holds a booking here, so the trial choice is locked, as it is
                    // on load.
                    cbIncludeTrial.IsEnabled = false;

				    pgNetworkActivity.Visibility = Visibility.Collapsed;
				}));
			};

			Action<IRestResponse> respError = (i) =>
			{
			    Dispatcher.BeginInvoke(new Action(() =>
			        {
			            // The server refused the booking, so the user is taken back out of the
			            // slot locally.
			            calendar.RemoveMeFromBooking(courseBooking, false);
			            pgNetworkActivity.Visibility = Visibility.Collapsed;
			        }));	

				// The response content selects the message; each branch dispatches its own dialog
				// to the UI thread.
				if (i.Content == "no_credit")
				{
                    ShowNotEnoughCreditMessage();	
				}
                else if (i.Content == "bad_code")
                {
                    ShowBadCodeMessage();   
                }
                else if (i.Content == "freehour_allocated")
                {
                    ShowFreeHourAllocatedMessage();
                }
                else if (i.Content == "course_already_allocated")
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(T._("You already have a course booked in this time."));
                        }));
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(T._("Error while saving."));
                        }));
                }
			};

			ApiCommunicator.SendRequest(apiPostBooking, respOk, respError);
		}

        private void ShowFreeHourAllocatedMessage()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(this, T._("You cannot book this day and hour because you have your availability filled in this time."), "", MessageBoxButton.OK);
                }));
        }

        private void ShowBadCodeMessage()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(T._("Wrong code."));
                    
                }));
        }

        private void ShowNotEnoughCreditMessage()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Modal dialog owned by this window; a true result starts the PayPal purchase
                    // as if the buy button had been pressed.
                    var nec = WindowHelper.ShowModal(new NotEnoughCreditMessage(T._("You don't have enough credit to book this course.")) { Owner = this });
					if (nec == true)
					{
						btnBuyCredit_Click(this, new RoutedEventArgs());
					}
                }));
        }

		/// <summary>
		/// Runs after the calendar has taken the user out of the booking; the server delete either
		/// confirms that or the error handler restores it.
		/// </summary>
		private void calendar_LevelBookingRemoved(NorriLia.Poco.CourseBooking courseBooking)
		{
			pgNetworkActivity.Visibility = System.Windows.Visibility.Visible;

			var apiDeleteBooking = new DeleteBooking
		    {
		        CourseId = course.Id,
		        DateTime = courseBooking.DateTime,
		        Halfhour = courseBooking.HalfHour,
		        Level = courseBooking.Level
		    };

		    Action<DeleteBooking> respOk = (i) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					Credit = i.Credit;

				    // With no bookings left in the course, the trial choice becomes available
				    // again.
				    if (!calendar.Bookings.Where(y => y.CourseId == course.Id && y.Users.Any(u => u.UserId == myUid)).Any())
				    {
				        cbIncludeTrial.IsEnabled = true;
				    }

                    pgNetworkActivity.Visibility = Visibility.Collapsed;
				}));			
			};

			// The server keeps the booking, so the calendar shows me in it again.
			Action<IRestResponse> respError = (i) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					// Adds the user back and, if the calendar had dropped the booking entirely,
					// the booking too, then redraws.
					courseBooking.Users.Add(new NorriLia.Poco.UserInfo { UserId = myUid });
					if (!calendar.Bookings.Contains(courseBooking))
					{
						calendar.Bookings.Add(courseBooking);
					}
					calendar.UpdateBookings();
					pgNetworkActivity.Visibility = Visibility.Collapsed;
					MessageBox.Show(T._("Error while saving."));
				}));
			};

			ApiCommunicator.SendRequest(apiDeleteBooking, respOk, respError);
		}

		private void btnBuyCredit_Click(object sender, RoutedEventArgs e)
		{
			// The warning appears before every attempt, even when the address then fails to open.
			MessageBox.Show(T._("Ensure you have filled right PayPal e-mail address otherwise your payment will not be assigned with the teacher."), string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
			try
			{
				Uri address;
				// Only an absolute http or https address is passed to Process.Start; any other
				// value, or an exception while starting it, ends in the same problem message.
				if (Uri.TryCreate(this.course.PayPalFormAddress, UriKind.Absolute, out address)
					&& (address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps))
				{
					Process.Start(address.AbsoluteUri);
				}
				else
				{
					MessageBox.Show(T._("There is a problem with the PayPal address."));
				}
			}
			catch
			{
				MessageBox.Show(T._("There is a problem with the PayPal address."));
			}
		}

		private void meElement_Loaded(object sender, RoutedEventArgs e)
		{
			calendar.ScrollTo(DateTime.Now);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnAskForRefund_Click(object sender, RoutedEventArgs e)
		{
			// Opens a prefilled message to the teacher naming the course; Owner keeps the dialog
			// tied to this window.
			WindowHelper.ShowModal(new ContactUser(this.course.TeacherId, true)
            {
                Message = string.Format(T._("I'm asking for the refund on your \"{0}\" course. You can contact me by replying to this e-mail."), this.course.Name),
                Owner = this
            });
		}

		private bool calendar_RemovingBooking(NorriLia.Poco.CourseBooking booking)
		{
			// Same check as for sign-in but with SignOutTimeLimit; returns true together with the
			// too-late message and false otherwise, so a start in 20 minutes with a limit of 30
			// returns true.
			if ((booking.Start - DateTime.Now).TotalMinutes < course.SignOutTimeLimit)
			{
				MessageBox.Show(String.Format(T._("It is too late to remove booking. You have to remove the booking more than {0} minutes before it starts."), course.SignOutTimeLimit));	
				return true;
			}

			return false;
		}


    }
}
