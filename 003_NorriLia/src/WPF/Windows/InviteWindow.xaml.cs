using System.Linq;
using System.Windows;
using NorriLia.App.DTO;

namespace NorriLia.WPF.Windows
{
    /// <summary>
    /// Asks whom to invite to the current board: a contact from the list, or a typed Skype name.
    /// </summary>
    public partial class InviteWindow : Window
    {
        public InviteWindow()
        {
            InitializeComponent();
            cbContacts.ItemsSource = App.SkypeConnector.Contacts.ToList();
        }

        /// <summary>
        /// The contact picked, or null when a name was typed.
        /// </summary>
        public UserContact Contact
        {
            get { return cbContacts.SelectedItem as UserContact; }
        }

        /// <summary>
        /// The Skype name as typed.
        /// </summary>
        public string Handle
        {
            get { return cbContacts.Text; }
        }

        private void btnInvite_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
