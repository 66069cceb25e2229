/*
 * Sign-in window: the username comes from the attached Skype user or the last saved name. Signing
 * in sends a GetAccount request with the entered credentials. Success sets the License state on
 * the UI thread, marks the result, saves the username, closes, and shows BuyInfo for trial or
 * unlicensed accounts. Failure hides the progress bar and clears the username.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorriLia.Net;
using RestSharp;
using Rennorel.I18n;
using NorriLia.WPF.Helpers;

namespace NorriLia.WPF.Windows
{
    /// <summary>
    /// Interaction logic for AccountHandling.xaml
    /// </summary>
    public partial class AccountHandling : Window
    {
        public AccountHandling()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(AccountHandling_Loaded);
            if (App.SkypeConnector.IsAttached)
            {
                txtUsername.Text = App.SkypeConnector.MyUserHandle;
            }
            else
            {
                txtUsername.Text = ApplicationSettings.LastUsername;
            }
        }

        void AccountHandling_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtUsername.Focus();
            this.txtUsername.SelectAll();
        }

        private void btnSignIn_Click(object sender, RoutedEventArgs e)
        {
            ApiCommunicator.Username = txtUsername.Text;
            ApiCommunicator.Password = txtPassword.Password;
            pgSigning.Visibility = Visibility.Visible;
            // Both callbacks use Dispatcher.BeginInvoke for UI work, so the request's callbacks
            // may run off the UI thread.
            ApiCommunicator.SendRequest(new Net.Api.GetAccount(), (i) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Trial needs no license date and under 30 days since sign-up: 10 days with no
                    // license is a trial, while 31 days is neither trial nor licensed and still
                    // shows BuyInfo.
                    License.IsInTrial = !i.Response.LicenseTo.HasValue && (DateTime.Now - i.Response.SignedUp).TotalDays < 30;
                    // A past license date leaves IsLicensed false but still sets LicensedTo, which
                    // About then displays.
                    License.IsLicensed = i.Response.LicenseTo.HasValue && i.Response.LicenseTo.Value >= DateTime.Now;
                    License.LicensedTo = i.Response.LicenseTo;
                    License.SignedUp = i.Response.SignedUp;

                    this.DialogResult = true;
                    // Tag carries the result for callers that use ShowModal, which returns Tag
                    // instead of DialogResult.
                    this.Tag = true;
                    ApplicationSettings.LastUsername = this.txtUsername.Text;
                    Close();
                    if (License.IsInTrial || !License.IsLicensed)
                    {
                        new BuyInfo { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
                    }
                }));
            }, (i) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    pgSigning.Visibility = Visibility.Hidden;
                }));
                // The username is cleared so a failed attempt leaves no account name in the
                // communicator.
                ApiCommunicator.Username = string.Empty;
                MessageBox.Show(T._("Signing in error."),
                    null, MessageBoxButton.OK, MessageBoxImage.Error);
            });
        }

        private void txtPassword_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Enter in the password box starts sign-in; the click handler does not use its
                // arguments, so nulls are passed.
                btnSignIn_Click(null, null);
            }
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // ShowModal disables this window until registration closes; it works because Owner is
            // set.
            new NewUserRegistration { Owner = this }.ShowModal();
        }

        private void btnGoOffline_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way sets no Tag or DialogResult, so the caller sees no successful
            // sign-in.
            this.Close();
        }
    }
}
