/*
 * Shows five consecutive week blocks, starting with the current week, each labelled with its
 * Monday-to-Sunday dates. Clicking a block makes it the only selected one and stores its Monday in
 * SelectedMonday, which starts as the current Monday like the first block.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Rennorel.I18n;
using NorriLia.WPF.UI;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// Interaction logic for WeekControl.xaml
    /// </summary>
    public partial class WeekControl : UserControl
    {
        /// <summary>
        /// The default is computed once when the type is initialised and keeps the time of day of
        /// that moment.
        /// </summary>
        public static readonly DependencyProperty SelectedMondayProperty =
          DependencyProperty.Register("SelectedMonday", typeof(DateTime),
          typeof(WeekControl), new PropertyMetadata(DateTime.Now.GetMonday()));

        public WeekControl()
        {
            InitializeComponent();
            this.weeksGrid.Height = 40;

            DateTime from = DateTime.Now.GetMonday();
            for (int i = 0; i < 5; i++)
            {
                this.weeksGrid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(140)});
                // CreateWeekBlock returns the week's Sunday, so adding one day gives the next
                // Monday: Monday plus 6 days is Sunday, plus 1 is the next Monday.
                from = CreateWeekBlock(from, i, i == 0).AddDays(1);
            }
        }

        private DateTime CreateWeekBlock(DateTime from, int col, bool selected)
        {
            WeekControlWeek tb = new WeekControlWeek();
            DateTime to = from.AddDays(6);

            tb.HorizontalAlignment =
                HorizontalAlignment.Stretch;
            tb.VerticalAlignment =
                VerticalAlignment.Stretch;

            tb.Text = string.Format("{0} - {1}", from.ToShortDateString(), to.ToShortDateString());
            // The block's Monday is kept in Tag, where tb_MouseUp reads it back.
            tb.Tag = from;
            tb.Margin = new Thickness(2);
            tb.MouseUp += new MouseButtonEventHandler(tb_MouseUp);
            tb.IsSelected = selected;

            Grid.SetColumn(tb, col);
            this.weeksGrid.Children.Add(tb);
            return to;
        }

        private void tb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing every block before selecting the sender keeps exactly one block selected.
            foreach(object obj in weeksGrid.Children)
            {
                if (obj is WeekControlWeek)
                {
                    (obj as WeekControlWeek).IsSelected = false;
                }
            }

            (sender as WeekControlWeek).IsSelected = true;
            SelectedMonday = (DateTime)(sender as WeekControlWeek).Tag;
        }

        public DateTime SelectedMonday
        {
            get { return (DateTime)GetValue(SelectedMondayProperty); }
            set { SetValue(SelectedMondayProperty, value); }
        }
    }
}
