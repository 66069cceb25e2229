/*
 * Collects a new user's profile in a window, checks the required fields and posts the profile to
 * the API. The constructor fills in the username from the connector's current handle and lists the
 * system time zones. It also starts two asynchronous requests whose callbacks fill the language
 * and country combo boxes on the UI thread. The create handler reads those combo boxes, so it
 * relies on both requests having finished. On success the window closes itself, and the other
 * button closes it directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Rennorel.I18n;
using NorriLia.App;
using NorriLia.Net;
using NorriLia.Net.Api;
using NorriLia.Poco;
using RestSharp;

namespace NorriLia.WPF.Windows {
   /// <summary>
   /// Interaction logic for NewUserRegistration.xaml
   /// </summary>
   public partial class NewUserRegistration : Window {
      public NewUserRegistration() {
         InitializeComponent();
         tbUsername.Text = SkypeConnector.MyUserHandle;
         cbTimezones.ItemsSource = TimeZoneInfo.GetSystemTimeZones();
         cbTimezones.SelectedIndex = 0;
         var languagesRequest = new GetLanguages();
         // The callback may run off the UI thread, so every control update inside it is queued
         // with Dispatcher.BeginInvoke.
         ApiCommunicator.SendRequest<GetLanguages>(languagesRequest, delegate(GetLanguages i) {
            Dispatcher.BeginInvoke(new Action(delegate() {
               cbLanguage1.ItemsSource = i.Response;
               cbLanguage1.SelectedIndex = 0;
               // The second language is optional: a CompositeCollection puts a "-" placeholder
               // ahead of the same language list, and selecting index 0 makes the placeholder the
               // default.
               var comboItems = new CompositeCollection();
               comboItems.Add(new ComboBoxItem { Content = "-" });

               var collectionContainer = new CollectionContainer();
               comboItems.Add(collectionContainer);

               collectionContainer.Collection = i.Response;

               cbLanguage2.ItemsSource = comboItems;
               cbLanguage2.SelectedIndex = 0;
            }));
         });
         var countriesRequest = new GetCountries();
         ApiCommunicator.SendRequest<GetCountries>(countriesRequest, delegate(GetCountries i) {
            Dispatcher.BeginInvoke(new Action(delegate() {
               cbCountry.ItemsSource = i.Response;
               cbCountry.SelectedIndex = 0;
            }));
         });
      }

      private void btnCreate_Click(object sender, RoutedEventArgs e) {
         // The checks run in order and stop at the first failure with a single message box, so
         // each click reports only one problem.
         if (!dpBirthday.SelectedDate.HasValue) {
            MessageBox.Show(T._("Birthdate is required."));
            return;
         }
         if (string.IsNullOrWhiteSpace(txtLastname.Text)) {
            MessageBox.Show(T._("Lastname is required"));
            return;
         }
         if (string.IsNullOrWhiteSpace(txtFirstname.Text)) {
            MessageBox.Show(T._("Firstname is required"));
            return;
         }
         if (pwPassword.Password != pwPasswordMatch.Password) {
            MessageBox.Show(T._("Password doesn't match."));
            return;
         }
         // The length test runs after the match test, so typing "abc" in both boxes shows the
         // length message rather than the match message.
         if (pwPassword.Password.Length < 5) {
            MessageBox.Show(T._("Password must have at least 5 chars."));
            return;
         }
         var timeZoneInfo = cbTimezones.SelectedItem as TimeZoneInfo;
         // The "-" placeholder is a ComboBoxItem, so leaving it selected sends a null second
         // language. TimezoneHours carries the zone's base offset in whole minutes as text,
         // without daylight saving; for example, a zone at UTC+05:30 gives "330".
         var user = new PostUser {
            Birthdate = dpBirthday.SelectedDate.Value,
            Firstname = txtFirstname.Text,
            Lastname = txtLastname.Text,
            Password = pwPassword.Password,
            Username = tbUsername.Text,
            ContactEmail = txtContactEmail.Text,
            PayPalEmail = txtPayPalEmail.Text,
            LanguageId1 = (cbLanguage1.SelectedItem as Country).Id,
            LanguageId2 = cbLanguage2.SelectedItem is ComboBoxItem ? null : (int?)(cbLanguage2.SelectedItem as Country).Id,
            CountryId = (cbCountry.SelectedItem as Country).Id,
            Facebook = txtFacebook.Text,
            GooglePlus = txtGoogle.Text,
            Web = txtWeb.Text,
            Notes = txtNotes.Text,
            Timezone = timeZoneInfo.Id,
            TimezoneHours = ((int)timeZoneInfo.BaseUtcOffset.TotalMinutes).ToString()
         };
         // Only a successful post closes the window. Any failure response shows the
         // duplicate-username message and leaves the form open.
         ApiCommunicator.SendRequest<PostUser>(user, delegate(PostUser i) {
            Dispatcher.BeginInvoke(new Action(() => {
               this.Close();
            }));
         }, delegate(IRestResponse i) {
            MessageBox.Show(T._("Username already exists."));
            return;
         });
      }

      private void Button_Click(object sender, RoutedEventArgs e) {
         this.Close();
      }
   }
}
