/*
 * Dialog asking which extra parts of a board to save or load; isSave only switches the checkbox
 * captions between save and load wording. The users checkbox is hidden, and the button reads only
 * the board-name choice, fixing the users and replace-board options to false. Callers inspect
 * Settings afterwards and can use Tag, which is set to true only by this button, to tell a
 * confirmed close from any other.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorriLia.Drawing.IO;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// Логика взаимодействия для SaveLoadSettings.xaml
    /// </summary>
    public partial class SaveLoadSettings : Window
    {
        public SaveLoadSettings(bool isSave)
        {
            InitializeComponent();
            if (isSave)
            {
                cbUsers.Content = Rennorel.I18n.T._("Save connected users");
                cbBoardName.Content = Rennorel.I18n.T._("Save the board name");
            }
            else
            {
                cbUsers.Content = Rennorel.I18n.T._("Load connected users");
                cbBoardName.Content = Rennorel.I18n.T._("Load the board name");
            }
            cbUsers.Visibility = Visibility.Hidden;
            // Each dialog instance starts from a fresh settings object, so earlier choices do not
            // carry over.
            Settings = new NorriLia.Drawing.IO.SaveLoadSettings();
        }
        NorriLia.Drawing.IO.SaveLoadSettings _settings;

        internal NorriLia.Drawing.IO.SaveLoadSettings Settings
        {
            get { return _settings; }
            private set { _settings = value; }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Settings.SaveUsersInSession = false;
            Settings.SaveBoardName = cbBoardName.IsChecked.Value;
            Settings.ReplaceCurrentBoard = false;

            Tag = true;
            this.Close();
        }
    }
}
