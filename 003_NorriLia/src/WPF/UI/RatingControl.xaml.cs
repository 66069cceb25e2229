/*
 * A star-rating control that builds one ToggleButton per star in mainGrid and keeps their checked
 * states in step with an integer rating. StarCount drives the rebuild of the buttons and sets the
 * private upper limit that RatingValue is clamped to. Clicking a star changes RatingValue, which
 * two-way binds by default. Its change callback then checks the first N buttons and unchecks the
 * rest, and the click raises RatingClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// Interaction logic for RatingControl.xaml
    /// </summary>
    public partial class RatingControl : UserControl
    {
        public static readonly DependencyProperty RatingValueProperty =
            DependencyProperty.Register
            (
                "RatingValue",
                typeof ( int ),
                typeof ( RatingControl ),
                new FrameworkPropertyMetadata
                (
                    0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    RatingValueChanged
                )
            );

        public int RatingValue
        {
            get
            {
                return ( int )GetValue ( RatingValueProperty );
            }

            set
            {
                // Clamps the value to 0.._maxValue, so setting 9 with five stars gives 5. WPF
                // bindings call SetValue directly, so the clamp only applies through this wrapper.
                if ( value < 0 )
                    SetValue ( RatingValueProperty, 0 );
                else
                    if ( value > _maxValue )
                        SetValue ( RatingValueProperty, _maxValue );
                    else
                        SetValue ( RatingValueProperty, value );
            }
        }

        public static readonly DependencyProperty InactiveStarBrushProperty =
            DependencyProperty.Register
            (
                "InactiveStarBrush",
                typeof ( Brush ),
                typeof ( RatingControl ),
                new PropertyMetadata ( Brushes.Gray )
            );

        public Brush InactiveStarBrush
        {
            get
            {
                return ( Brush )GetValue ( InactiveStarBrushProperty );
            }
            set
            {
                SetValue ( InactiveStarBrushProperty, value );
            }
        }

        public static readonly DependencyProperty ActiveStarBrushProperty =
            DependencyProperty.Register
            (
                "ActiveStarBrush",
                typeof ( Brush ),
                typeof ( RatingControl ),
                new PropertyMetadata ( Brushes.Yellow )
            );

        public Brush ActiveStarBrush
        {
            get
            {
                return ( Brush )GetValue ( ActiveStarBrushProperty );
            }
            set
            {
                SetValue ( ActiveStarBrushProperty, value );
            }
        }

        public static readonly DependencyProperty StarCountProperty =
            DependencyProperty.Register
            (
                "StarCount",
                typeof ( int ),
                typeof ( RatingControl ),
                new PropertyMetadata 
                (
                    5, 
                    OnStarCountChanged
                )
            );

        public int StarCount
        {
            get
            {
                return ( int )GetValue ( StarCountProperty );
            }
            set
            {
                SetValue ( StarCountProperty, value );
            }
        }

        private static void OnStarCountChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var ucRating = ( RatingControl )d;
            // Keep the clamp limit in step with the star count so the RatingValue setter can never
            // exceed the visible stars, and clamp the current rating to it.
            ucRating._maxValue = ( int )e.NewValue;
            // Assigning through the clamping setter trims a rating that no longer fits. For
            // example, a rating of 4 becomes 3 when StarCount drops to 3.
            ucRating.RatingValue = ucRating.RatingValue;
            ucRating.RefreshStars ( );
            // The rebuilt buttons start unchecked, and the rating may not have changed, in which
            // case WPF raises no change callback. The callback is therefore run by hand to
            // re-check the stars.
            RatingValueChanged ( d, new DependencyPropertyChangedEventArgs ( RatingControl.RatingValueProperty, ucRating.RatingValue, ucRating.RatingValue ) );
        }

        private static void RatingValueChanged ( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            var ucRating = sender as RatingControl;
            var newValue = ( int )e.NewValue;
            var mainGrid = ( Grid )ucRating.Content;
            var children = mainGrid.Children;
            ToggleButton currentChild = null;

            // A value above the number of grid children leaves every star as it was.
            if ( newValue > children.Count )
                return;

            // Indexes count every grid child, and those that are not ToggleButtons are skipped.
            // With a rating of 3 and five stars, children 0 to 2 are checked and 3 to 4 are
            // unchecked.
            for ( int i = 0; i < newValue; i++ )
            {
                currentChild = children [ i ] as ToggleButton;

                if ( currentChild != null )
                    currentChild.IsChecked = true;
            }

            for ( int i = newValue; i < children.Count; i++ )
            {
                currentChild = children [ i ] as ToggleButton;

                if ( currentChild != null )
                    currentChild.IsChecked = false;
            }
        }

        /// <summary>
        /// Starts at 5 to match StarCount's default, whose change callback never fires for the
        /// default value.
        /// </summary>
        private int _maxValue = 5;

        public RatingControl ( )
        {
            InitializeComponent ( );
            RefreshStars ( );
            // Syncs the limit when StarCount keeps its default. A StarCount set later from markup
            // goes through OnStarCountChanged instead.
            _maxValue = StarCount;
        }

        private void RefreshStars ( )
        {

            // Only ToggleButtons are removed, so any other grid children survive a rebuild. Column
            // definitions are rebuilt with the stars, one per star.
            mainGrid.Children.OfType<ToggleButton> ( ).ToList ( ).ForEach ( i => mainGrid.Children.Remove ( i ) );
            mainGrid.ColumnDefinitions.Clear ( );

            for ( int i = 0; i < StarCount; i++ )
            {
                mainGrid.ColumnDefinitions.Add ( new ColumnDefinition ( ) );

                // Tag holds the 1-based rating the star stands for, which the click handler reads
                // back.
                ToggleButton tb = new ToggleButton
                {
                    Tag = i + 1,
                    Cursor = Cursors.Hand,
                    Template = ( ControlTemplate )mainGrid.FindResource ( "starTemplate" )
                };

                tb.Click += RatingButtonClickEventHandler;

                Grid.SetColumn ( tb, i );

                mainGrid.Children.Add ( tb );
            }
        }

        private void RatingButtonClickEventHandler ( object sender, RoutedEventArgs e )
        {
            var currentSender = sender as ToggleButton;
            var clickedRate = ( int )currentSender.Tag;

            // A ToggleButton flips IsChecked before Click fires. Clicking an unchecked star, or a
            // star below the current rating, sets the rating to that star. Clicking the top
            // checked star unchecks it and lowers the rating by one, so with a rating of 3,
            // clicking star 3 gives 2.
            if ( currentSender.IsChecked.Value || clickedRate < RatingValue )
            {
                this.RatingValue = clickedRate;
            }
            else
            {
                RatingValue = clickedRate - 1;
            }

            // Marks Click handled so it does not bubble further. RatingClicked is raised after
            // RatingValue has been updated.
            e.Handled = true;
            OnRatingClicked ( );
        }

        public event EventHandler RatingClicked;

        private void OnRatingClicked ( )
        {
            if (RatingClicked != null)
            {
                RatingClicked(this, EventArgs.Empty);
            }
        }
    }
}
