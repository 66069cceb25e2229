using System.Collections.ObjectModel;
using System.Windows;
using NorriLia.Drawing;

namespace NorriLia.ViewModels
{
    /// <summary>
    /// State of the main window: the open boards, the board shown and the tool the mouse draws
    /// with. The two selections are dependency properties, so the toolbar and the tabs follow
    /// changes made from code (tools go back to Selector after their insertion).
    /// </summary>
    public class MainWindowVM : DependencyObject
    {
        public static readonly DependencyProperty SelectedToolProperty =
            DependencyProperty.Register("SelectedTool", typeof(Tool), typeof(MainWindowVM), new PropertyMetadata(Tool.Selector));

        public Tool SelectedTool
        {
            get { return (Tool)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }

        public static readonly DependencyProperty SelectedBoardProperty =
            DependencyProperty.Register("SelectedBoard", typeof(Board), typeof(MainWindowVM), new PropertyMetadata(null));

        public Board SelectedBoard
        {
            get { return (Board)GetValue(SelectedBoardProperty); }
            set { SetValue(SelectedBoardProperty, value); }
        }

        private ObservableCollection<Board> boards = new ObservableCollection<Board>();

        public ObservableCollection<Board> Boards
        {
            get { return boards; }
        }
    }
}
