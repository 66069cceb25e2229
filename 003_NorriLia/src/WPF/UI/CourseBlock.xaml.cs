/*
 * A calendar block that shows one course, with its display driven by dependency properties. Change
 * callbacks react to three of them: booking membership swaps the background, trial level swaps the
 * level and trial panels, and the student count shows or hides the students panel. Membership is
 * worked out from MyUid and AssignedBooking, and setting either one, or calling
 * AssignedBookingRecheck, works it out again. IsHighlighted is a plain property that only changes
 * the border.
 */
using NorriLia.Poco;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorriLia.WPF.UI
{
    public partial class CourseBlock : UserControl, ICalendarBlockControl
    {
        /// <summary>
        /// Its callback saves the background and sets Indigo when membership turns true, and
        /// restores the saved brush when it turns false.
        /// </summary>
        public static readonly DependencyProperty IsMeInBookingProperty =
        DependencyProperty.Register("IsMeInBooking", typeof(bool), typeof(CourseBlock), new PropertyMetadata(false, OnIsMeInBookingChanged));

        public static readonly DependencyProperty CourseIdProperty =
        DependencyProperty.Register("CourseId", typeof(string), typeof(CourseBlock), new PropertyMetadata(""));

        public static readonly DependencyProperty IsTrialLevelProperty =
        DependencyProperty.Register("IsTrialLevel", typeof(bool), typeof(CourseBlock), new PropertyMetadata(false, OnIsTrialLevelChanged));

        /// <summary>
        /// Defaults to 1 and has no change callback.
        /// </summary>
        public static readonly DependencyProperty MaxStudentsCountProperty =
        DependencyProperty.Register("MaxStudentsCount", typeof(int), typeof(CourseBlock), new PropertyMetadata(1));

        /// <summary>
        /// Its callback collapses the students panel at zero and shows it for any other value.
        /// </summary>
        public static readonly DependencyProperty CurrentStudentsCountProperty =
        DependencyProperty.Register("CurrentStudentsCount", typeof(int), typeof(CourseBlock), new PropertyMetadata(0, OnCurrentStudentsCountChanged));

        public static readonly DependencyProperty CourseLevelProperty =
        DependencyProperty.Register("CourseLevel", typeof(int), typeof(CourseBlock), new PropertyMetadata(0));

        public static readonly DependencyProperty CourseNameProperty =
        DependencyProperty.Register("CourseName", typeof(string), typeof(CourseBlock), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty LevelInfoVisibilityProperty =
        DependencyProperty.Register("LevelInfoVisibility", typeof(Visibility), typeof(CourseBlock), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The user id that AssignedBooking compares against the booking's users.
        /// </summary>
        int myUid;
        CourseBooking assignedBooking;

        public CourseBlock()
        {
            InitializeComponent();

            // Starting background, restored when membership turns false.
            this.oldBackground = this.Background;
        }

        public int Column { get; set; }

        public int Row { get; set; }

        public int MyUid
        {
            get
            {
                return myUid;
            }
            set
            {
                // Reassigning the booking through null works out membership again for the new id.
                // The null step first sets IsMeInBooking to false, which restores the background
                // before a member gets Indigo again.
                this.myUid = value;
                var booking = this.AssignedBooking;
                this.AssignedBooking = null;
                this.AssignedBooking = booking;
            }
        }

        public CourseBooking AssignedBooking
        {
            get
            {
                return assignedBooking;
            }
            set
            {
                this.assignedBooking = value;

                if (this.assignedBooking != null)
                {
                    // A user counts only with a non-null UserId equal to MyUid; with MyUid 7 and
                    // users 3 and 7 the result is true. A null booking gives false.
                    this.IsMeInBooking = this.assignedBooking.Users.Where(i => i.UserId == this.MyUid && i.UserId != null).Any();
                }
                else
                {
                    this.IsMeInBooking = false;
                }
            }
        }

        /// <summary>
        /// Runs the same reassignment as the MyUid setter, for when the booking's users change
        /// without a new booking being assigned.
        /// </summary>
        public void AssignedBookingRecheck()
        {
            var booking = this.AssignedBooking;
            this.AssignedBooking = null;
            this.AssignedBooking = booking;

        }

        public bool IsMeInBooking
        {
            get { return (bool)GetValue(IsMeInBookingProperty); }
            set
            {
                SetValue(IsMeInBookingProperty, value); 
            }
        }

        Brush oldBackground;

        private static void OnIsMeInBookingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = d as CourseBlock;
            var actIsMeInBooking = (bool)e.NewValue;

            if (actIsMeInBooking)
            {
                // Change callbacks run only when the value really changes, so setting true twice
                // does not overwrite the saved brush with Indigo.
                block.oldBackground = block.Background;
                block.Background = Brushes.Indigo;
            }
            else
            {
                block.Background = block.oldBackground;
            }
        }

        public string CourseId
        {
            get { return (string)GetValue(CourseIdProperty); }
            set { SetValue(CourseIdProperty, value); }
        }

        public bool IsTrialLevel
        {
            get { return (bool)GetValue(IsTrialLevelProperty); }
            set { 
                SetValue(IsTrialLevelProperty, value); 
            }
        }

        private static void OnIsTrialLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = (CourseBlock)d;
            var isTrialLevel = (bool)e.NewValue;
            // True shows only the trial panel, and false shows only the level panel.
            if (isTrialLevel)
            {
                block.panLevel.Visibility = Visibility.Collapsed;
                block.panTrial.Visibility = Visibility.Visible;
            }
            else
            {
                block.panTrial.Visibility = Visibility.Collapsed;
                block.panLevel.Visibility = Visibility.Visible;
            }
        }

        public int MaxStudentsCount
        {
            get { return (int)GetValue(MaxStudentsCountProperty); }
            set { 
                SetValue(MaxStudentsCountProperty, value); 
            }
        }

        public int CurrentStudentsCount
        {
            get { return (int)GetValue(CurrentStudentsCountProperty); }
            set
            {
                SetValue(CurrentStudentsCountProperty, value); 
            }
        }

        private static void OnCurrentStudentsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = d as CourseBlock;
            var act = (int)e.NewValue;

            // Only zero hides the panel; any other value, even a negative one, shows it.
            if(act == 0)
            {
                block.panStudents.Visibility = Visibility.Collapsed;
            }
            else
            {
                block.panStudents.Visibility = Visibility.Visible;
            }
        }

        public int CourseLevel
        {
            get { return (int)GetValue(CourseLevelProperty); }
            set { 
                SetValue(CourseLevelProperty, value);
             }
        }

        public string CourseName
        {
            get { return (string)GetValue(CourseNameProperty); }
            set
            {
                SetValue(CourseNameProperty, value); 
            }
        }

        public Visibility LevelInfoVisibility
        {
            get { return (Visibility)GetValue(LevelInfoVisibilityProperty); }
            set { 
                SetValue(LevelInfoVisibilityProperty, value);
            }
        }

        public int Segments { get; set; }

        bool isHighlighted = false;

        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set
            {
                // This is a plain field, not a dependency property; true gives an Indigo border
                // and false a transparent one.
                if(value)
                {
                    this.BorderBrush = Brushes.Indigo;
                }
                else
                {
                    this.BorderBrush = Brushes.Transparent;
                }
                isHighlighted = value;
            }
        }
    }
}
