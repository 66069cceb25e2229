/*
 * Holds the options passed to LoadSaveWorker's SaveBoard and LoadBoard as dependency properties,
 * so a WPF dialog can bind to them. SaveUsersInSession and SaveBoardName default to true, and
 * ReplaceCurrentBoard defaults to false.
 */
using System.Windows;

namespace NorriLia.Drawing.IO
{
    class SaveLoadSettings : DependencyObject
    {
        public static readonly DependencyProperty SaveUsersInSessionProperty =
            DependencyProperty.Register("SaveUsersInSession", typeof(bool),
            typeof(SaveLoadSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty SaveBoardNameProperty =
            DependencyProperty.Register("SaveBoardName", typeof(bool),
            typeof(SaveLoadSettings), new PropertyMetadata(true));
        /// <summary>
        /// These wrappers only forward to GetValue and SetValue, because WPF bindings set the
        /// dependency property directly and would skip any logic placed here.
        /// </summary>
        public bool SaveUsersInSession
        {
            get { return (bool)GetValue(SaveUsersInSessionProperty); }
            set { SetValue(SaveUsersInSessionProperty, value); }
        }
        public bool SaveBoardName
        {
            get { return (bool)GetValue(SaveBoardNameProperty); }
            set { SetValue(SaveBoardNameProperty, value); }
        }
        /// <summary>
        /// Unlike the two save options, this defaults to false, so a caller must set it explicitly.
        /// </summary>
        public static readonly DependencyProperty ReplaceCurrentBoardProperty =
            DependencyProperty.Register("ReplaceCurrentBoard", typeof(bool),
            typeof(SaveLoadSettings), new PropertyMetadata(false));
        public bool ReplaceCurrentBoard
        {
            get { return (bool)GetValue(ReplaceCurrentBoardProperty); }
            set { SetValue(ReplaceCurrentBoardProperty, value); }
        }
    }
}
