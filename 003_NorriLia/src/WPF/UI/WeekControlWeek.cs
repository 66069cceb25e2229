using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// One week in the WeekControl; its Text shows the week's dates.
    /// </summary>
    public class WeekControlWeek : TextBlock
    {
        private bool isSelected;

        public WeekControlWeek()
        {
            // A background, even a transparent one, makes the whole block clickable, not only its text.
            Background = Brushes.Transparent;
            TextAlignment = TextAlignment.Center;
            Padding = new Thickness(4);
            Cursor = Cursors.Hand;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                Background = value ? Brushes.LightSteelBlue : Brushes.Transparent;
                FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }
    }
}
