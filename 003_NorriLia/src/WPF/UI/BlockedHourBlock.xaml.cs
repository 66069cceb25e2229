/*
 * A calendar cell for a blocked hour that only carries its grid Column and Row.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorriLia.WPF.UI
{
    public partial class BlockedHourBlock : UserControl, ICalendarBlockControl
    {
        public BlockedHourBlock()
        {
            InitializeComponent();
        }

        public int Column { get; set; }

        public int Row { get; set; }
    }
}
