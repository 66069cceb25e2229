using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorriLia.Poco;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// One week (SelectedMonday) of a calendar: 7 day columns by 48 half-hour rows. Free hours repeat
    /// every week; bookings and blocked hours are shown for the selected week only. What a click does
    /// depends on Mode.
    /// </summary>
    public class NewCalendar : UserControl
    {
        public static readonly DependencyProperty SelectedMondayProperty =
            DependencyProperty.Register("SelectedMonday", typeof(DateTime), typeof(NewCalendar),
            new PropertyMetadata(DateTime.Today.GetMonday(), OnSelectedMondayChanged));

        private const double RowHeight = 20.0;
        private const double TimeColumnWidth = 50.0;

        private readonly GridEx grid = new GridEx();
        private readonly ScrollViewer scrollViewer = new ScrollViewer();
        private readonly TextBlock[] dayHeaders = new TextBlock[7];

        public event InsertingLevelBookingHandler InsertingLevelBooking;
        public event LevelBookingInserted LevelBookingInserted;
        public event LevelBookingRemoved LevelBookingRemoved;
        public event RemovingBooking RemovingBooking;
        public event InsertingBlockedHour InsertingBlockedHour;
        public event RemovingBlockedHour RemovingBlockedHour;
        public event AllCourseBookingsRemoved AllCourseBookingsRemoved;

        public NewCalendar()
        {
            // The header has a column as wide as the scroll bar, which is always shown, so the day
            // names stay above their columns.
            var header = new Grid();
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(TimeColumnWidth) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(TimeColumnWidth) });
            for (int i = 0; i < 7; i++)
            {
                header.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                dayHeaders[i] = new TextBlock { TextAlignment = TextAlignment.Center, FontWeight = FontWeights.Bold };
                Grid.SetColumn(dayHeaders[i], i + 1);
                header.Children.Add(dayHeaders[i]);
            }
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(SystemParameters.VerticalScrollBarWidth) });

            for (int row = 0; row < 48; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(RowHeight) });
                if (row % 2 == 0)
                {
                    var time = new TextBlock { Text = string.Format("{0:00}:00", row / 2), Margin = new Thickness(4, 0, 0, 0) };
                    Grid.SetRow(time, row);
                    Grid.SetRowSpan(time, 2);
                    grid.Children.Add(time);
                }
            }

            // A background makes every cell, empty ones too, receive clicks.
            grid.Background = Brushes.White;
            grid.MouseLeftButtonUp += grid_MouseLeftButtonUp;

            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            scrollViewer.Content = grid;

            var panel = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            panel.Children.Add(scrollViewer);
            Content = panel;

            UpdateDayHeaders();
        }

        #region Properties

        public DateTime SelectedMonday
        {
            get { return (DateTime)GetValue(SelectedMondayProperty); }
            set { SetValue(SelectedMondayProperty, value); }
        }

        /// <summary>
        /// The course being booked in EditCourseBooking mode.
        /// </summary>
        public Course Course { get; set; }

        public CalendarMode Mode { get; set; } = CalendarMode.EditCourseBooking;

        public int MyUid { get; set; }

        public List<TimeUnit> FreeHours { get; } = new List<TimeUnit>();

        public List<CourseBooking> Bookings { get; } = new List<CourseBooking>();

        public List<BlockedHour> BlockedHours { get; } = new List<BlockedHour>();

        #endregion

        private static void OnSelectedMondayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (NewCalendar)d;
            calendar.UpdateDayHeaders();
            calendar.UpdateBookings();
        }

        private void UpdateDayHeaders()
        {
            for (int i = 0; i < 7; i++)
            {
                var date = SelectedMonday.Date.AddDays(i);
                dayHeaders[i].Text = date.ToString("ddd ") + date.ToShortDateString();
            }
        }

        public void ScrollTo(DateTime time)
        {
            scrollViewer.ScrollToVerticalOffset((time.Hour * 2 + time.Minute / 30) * RowHeight);
        }

        #region Drawing

        public void UpdateFreeHours()
        {
            RemoveBlocks<FreeHourBlock>();

            foreach (var freeHour in FreeHours)
            {
                // DayOfWeek counts Sunday as 0; the week starts on Monday in column 1.
                int column = freeHour.Day == DayOfWeek.Sunday ? 7 : (int)freeHour.Day;
                AddBlock(new FreeHourBlock { Background = Brushes.LightGreen }, column, freeHour.HalfHour - 1, 1, 0);
            }
        }

        /// <summary>
        /// Redraws the bookings and the blocked hours of the selected week.
        /// </summary>
        public void UpdateBookings()
        {
            RemoveBlocks<BlockedHourBlock>();
            RemoveBlocks<CourseBlock>();

            foreach (var blockedHour in BlockedHours)
            {
                int column = DayColumn(blockedHour.Date);
                if (column > 0)
                {
                    AddBlock(new BlockedHourBlock(), column, blockedHour.HalfHour - 1, 1, 1);
                }
            }

            foreach (var booking in Bookings)
            {
                int column = DayColumn(booking.DateTime);
                if (column <= 0)
                {
                    continue;
                }

                bool isCourseKnown = Course != null && booking.CourseId == Course.Id;

                // The background is set before the booking so that IsMeInBooking can restore it.
                var block = new CourseBlock { Background = Brushes.LightSkyBlue };
                block.MyUid = MyUid;
                block.AssignedBooking = booking;
                block.CourseId = booking.CourseId;
                block.CourseName = booking.CourseName;
                block.CourseLevel = booking.Level;
                block.IsTrialLevel = booking.Level == 0;
                // The bookings carry no maximum, so it is known only for the course being booked,
                // and only when that course has one (-1 is no limit).
                block.MaxStudentsCount = isCourseKnown && Course.MaxStudentsCount != -1 ? Course.MaxStudentsCount : booking.Users.Count;
                block.CurrentStudentsCount = booking.Users.Count;
                block.Segments = Segments(booking.Length);
                AddBlock(block, column, booking.HalfHour - 1, block.Segments, 2);
            }
        }

        private void AddBlock(UIElement block, int column, int row, int rowSpan, int zIndex)
        {
            var calendarBlock = (ICalendarBlockControl)block;
            calendarBlock.Column = column;
            calendarBlock.Row = row;

            Grid.SetColumn(block, column);
            Grid.SetRow(block, row);
            Grid.SetRowSpan(block, rowSpan);
            Panel.SetZIndex(block, zIndex);
            grid.Children.Add(block);
        }

        private void RemoveBlocks<T>() where T : UIElement
        {
            foreach (var block in grid.Children.OfType<T>().ToList())
            {
                grid.Children.Remove(block);
            }
        }

        #endregion

        #region Lookups

        /// <summary>
        /// Column 1..7 of the date in the selected week, 0 when the date lies outside it.
        /// </summary>
        private int DayColumn(DateTime date)
        {
            int day = (date.Date - SelectedMonday.Date).Days;
            return day >= 0 && day < 7 ? day + 1 : 0;
        }

        /// <summary>
        /// Half-hour rows a lesson of the given minutes covers; a 45-minute lesson takes two.
        /// </summary>
        private static int Segments(int length)
        {
            return Math.Max(1, (int)Math.Ceiling(length / 30.0));
        }

        private CourseBooking FindBooking(DateTime date, int halfHour)
        {
            return Bookings.FirstOrDefault(i => i.DateTime.Date == date
                && halfHour >= i.HalfHour && halfHour < i.HalfHour + Segments(i.Length));
        }

        private BlockedHour FindBlockedHour(DateTime date, int halfHour)
        {
            return BlockedHours.FirstOrDefault(i => i.Date.Date == date && i.HalfHour == halfHour);
        }

        private bool IsFreeHour(DateTime date, int halfHour)
        {
            return FreeHours.Any(i => i.Day == date.DayOfWeek && i.HalfHour == halfHour);
        }

        private bool IsMine(CourseBooking booking)
        {
            return booking.Users.Any(i => i.UserId == MyUid);
        }

        #endregion

        #region Editing

        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(grid);
            int row = (int)(position.Y / RowHeight);
            int column = grid.ColumnDefinitions.TakeWhile(i => i.Offset <= position.X).Count() - 1;
            if (column < 1 || row > 47)
            {
                return;
            }

            DateTime date = SelectedMonday.Date.AddDays(column - 1);
            int halfHour = row + 1;

            if (Mode == CalendarMode.EditCourseBooking)
            {
                EditCourseBooking(date, halfHour);
            }
            else if (Mode == CalendarMode.Schedule)
            {
                EditSchedule(date, halfHour);
            }
        }

        /// <summary>
        /// A click on my lesson of Course cancels it; on a free hour of the teacher it books a lesson
        /// of Course, or joins the lesson of Course already there when it has room at the same level.
        /// Lessons of other courses are left alone: the window saves with Course's id and limits.
        /// </summary>
        private void EditCourseBooking(DateTime date, int halfHour)
        {
            if (Course == null)
            {
                return;
            }

            var booking = FindBooking(date, halfHour);
            if (booking != null && booking.CourseId == Course.Id && IsMine(booking))
            {
                if (RemovingBooking != null && RemovingBooking(booking))
                {
                    return;
                }

                RemoveMeFromBooking(booking, true);
                return;
            }

            // NewCourse saves an empty maximum as -1: no limit.
            bool joining = booking != null && booking.CourseId == Course.Id
                && (Course.MaxStudentsCount < 0 || booking.Users.Count < Course.MaxStudentsCount);
            if (booking != null && !joining)
            {
                return;
            }

            // A new lesson needs the teacher free, and nothing else there, for its whole length.
            if (!joining)
            {
                for (int i = halfHour; i < halfHour + Segments(Course.Length); i++)
                {
                    if (!IsFreeHour(date, i) || FindBlockedHour(date, i) != null || FindBooking(date, i) != null)
                    {
                        return;
                    }
                }
            }

            var information = new BookingInformation
            {
                Date = date,
                HalfHour = joining ? booking.HalfHour : halfHour
            };

            if (InsertingLevelBooking != null)
            {
                InsertingLevelBooking(information, Course);
            }

            if (information.Stop || (joining && information.LevelNumber != booking.Level))
            {
                return;
            }

            if (joining)
            {
                booking.Users.Add(new UserInfo { UserId = MyUid });
            }
            else
            {
                booking = new CourseBooking
                {
                    CourseId = Course.Id,
                    DateTime = date,
                    HalfHour = halfHour,
                    Length = Course.Length,
                    Level = information.LevelNumber,
                    Users = new List<UserInfo> { new UserInfo { UserId = MyUid } }
                };
                Bookings.Add(booking);
            }

            UpdateBookings();

            if (LevelBookingInserted != null)
            {
                LevelBookingInserted(information, booking);
            }
        }

        /// <summary>
        /// Takes me out of the booking; the booking goes when nobody is left in it. Raising the event
        /// has the removal saved; without it the calendar only takes back what the server refused.
        /// </summary>
        public void RemoveMeFromBooking(CourseBooking booking, bool raiseEvent)
        {
            booking.Users.RemoveAll(i => i.UserId == MyUid);
            if (booking.Users.Count == 0)
            {
                Bookings.Remove(booking);
            }

            UpdateBookings();

            if (raiseEvent && LevelBookingRemoved != null)
            {
                LevelBookingRemoved(booking);
            }
        }

        /// <summary>
        /// The teacher's own calendar: a lesson is cancelled for all its students, an empty half-hour
        /// is blocked and a blocked one freed again.
        /// </summary>
        private void EditSchedule(DateTime date, int halfHour)
        {
            var booking = FindBooking(date, halfHour);
            if (booking != null)
            {
                if (RemovingBooking != null && RemovingBooking(booking))
                {
                    return;
                }

                Bookings.Remove(booking);
                UpdateBookings();

                if (AllCourseBookingsRemoved != null)
                {
                    AllCourseBookingsRemoved(booking);
                }
                return;
            }

            var blockedHour = FindBlockedHour(date, halfHour);
            if (blockedHour != null)
            {
                BlockedHours.Remove(blockedHour);
                UpdateBookings();

                if (RemovingBlockedHour != null)
                {
                    RemovingBlockedHour(blockedHour);
                }
            }
            else
            {
                blockedHour = new BlockedHour { Date = date, HalfHour = halfHour };
                BlockedHours.Add(blockedHour);
                UpdateBookings();

                if (InsertingBlockedHour != null)
                {
                    InsertingBlockedHour(blockedHour);
                }
            }
        }

        #endregion
    }
}
