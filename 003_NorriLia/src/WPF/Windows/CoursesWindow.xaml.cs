/*
 * Shows the course list after making sure someone is signed in, opening the AccountHandling dialog
 * when no username is set. It then asks the web service for categories and courses. Both answers
 * arrive on worker threads and are passed to the UI thread through the Dispatcher. Courses refill
 * the view model bound as DataContext, and categories are kept for the NewCourse dialog. Selecting
 * a course enables its buttons, creating or editing reloads the list, and joining hands the course
 * to the main window and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorriLia.Net;
using NorriLia.Net.Api;
using NorriLia.Poco;
using NorriLia.ViewModels;

namespace NorriLia.WPF.Windows
{
    /// <summary>
    /// The course list. It needs an account, so it asks for a sign-in first when no one is signed in.
    /// </summary>
    public partial class CoursesWindow : Window
    {
        /// <summary>
        /// Its Courses collection is cleared and refilled in place by LoadCourses, so the bound
        /// list view keeps its binding.
        /// </summary>
        private CoursesVM vm = new CoursesVM();

        /// <summary>
        /// Passed to NewCourse, so an edited course keeps its category selected.
        /// </summary>
        private List<Category> categories;

        public CoursesWindow()
        {
            InitializeComponent();
            DataContext = vm;
        }

        private Course SelectedCourse
        {
            get { return lvCourses.SelectedItem as Course; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The sign-in dialog opens only when no username is set, and any DialogResult other
            // than true closes the window before any request is sent.
            if (string.IsNullOrEmpty(ApiCommunicator.Username)
                && new AccountHandling { Owner = this }.ShowDialog() != true)
            {
                // Gone offline.
                Close();
                return;
            }

            ApiCommunicator.SendRequest(new GetCategories(), (i) =>
            {
                // SendRequest calls back on a worker thread, so the field is set on the UI thread,
                // as the course list below is.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    categories = i.Categories;
                }));
            });
            // This request goes out without waiting for the categories, so the two answers can
            // arrive in either order.
            LoadCourses();
        }

        private void LoadCourses()
        {
            ApiCommunicator.SendRequest(new GetCourses(), (i) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clearing first makes each reload replace the list rather than append to it.
                    vm.Courses.Clear();
                    foreach (var course in i.Courses)
                    {
                        vm.Courses.Add(course);
                    }
                }));
            });
        }

        private void lvCourses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var course = SelectedCourse;
            // Only the course's own teacher may edit it, matched by username against the signed-in
            // account.
            btnEdit.IsEnabled = course != null && course.TeacherUsername == ApiCommunicator.Username;
            btnBook.IsEnabled = course != null;
            btnContact.IsEnabled = course != null;
            btnJoin.IsEnabled = course != null;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            new NewCourse(categories) { Owner = this }.ShowDialog();
            // ShowDialog blocks until NewCourse closes, so this reload fetches whatever the dialog
            // saved.
            LoadCourses();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            new NewCourse(categories, SelectedCourse) { Owner = this }.ShowDialog();
            LoadCourses();
        }

        private void btnBook_Click(object sender, RoutedEventArgs e)
        {
            new Booking(SelectedCourse) { Owner = this }.ShowDialog();
        }

        private void btnContact_Click(object sender, RoutedEventArgs e)
        {
            new ContactUser(SelectedCourse.TeacherId) { Owner = this }.ShowDialog();
        }

        private void btnJoin_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).JoinCourse(SelectedCourse);
            Close();
        }

        private void btnSchedule_Click(object sender, RoutedEventArgs e)
        {
            new Schedule { Owner = this }.ShowDialog();
        }

        private void btnBookings_Click(object sender, RoutedEventArgs e)
        {
            new CalendarWindow { Owner = this }.ShowDialog();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
