/*
 * Code behind a window for creating or editing a course. A null course puts it in create mode; a
 * given course puts it in edit mode, which fills the fields and switches to the edit button.
 * Categories come either from the caller or from a GetCategories request. Languages always come
 * from a GetLanguages request. The typed-value properties turn text boxes into numbers, using -1
 * or null when the text does not parse. btnCreate_Click builds a fresh Course from them, checks it
 * in a fixed order, and sends a PostCourse or PutCourse. Server replies are applied through the
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorriLia.Net;
using NorriLia.Net.Api;
using NorriLia.Poco;
using RestSharp;

namespace NorriLia.WPF.Windows
{
    /// <summary>
    /// Interaction logic for NewCourse.xaml
    /// </summary>
    public partial class NewCourse : Window
    {
        /// <summary>
        /// Chooses the mode: null means a new course; otherwise this is the course being edited,
        /// and it supplies the prefilled values, the Id and the IsActive flag.
        /// </summary>
        private Course course;
        public int MaxNumOfStudents
        {
            get
            {
                // Returns -1 when the text does not parse. For example, "" gives -1 and "30" gives
                // 30.
                var maxNumOfStudents = -1;
                if (System.Int32.TryParse(txtMaxNumOfStudents.Text, out maxNumOfStudents))
                {
                    return maxNumOfStudents;
                }
                else
                {
                    return -1;
                }
            }
        }

        public int SignInTimeLimit
        {
            get
            {
                // Reads the minutes of the selected TimeValue. It assumes an item is selected,
                // since the cast result is dereferenced directly.
                return (txtSignInTime.SelectedItem as TimeValue).Minutes;
            }
        }

        public int SignOutTimeLimit
        {
            get
            {
                return (txtSignOutTime.SelectedItem as TimeValue).Minutes;
            }
        }

        public bool HasMaxNumOfStudentsFilled
        {
            get
            {
                // Uses -1 as the "left empty" marker, so a typed value of -1 also counts as not
                // filled.
                return !(this.MaxNumOfStudents == -1);
            }
        }

        public int LevelsCount
        {
            get
            {
                // Follows the same -1 fallback as MaxNumOfStudents.
                var levelsCount = -1;
                if (System.Int32.TryParse(txtLevels.Text, out levelsCount))
                {
                    return levelsCount;
                }
                else
                {
                    return -1;
                }
            }
        }

        public int Length
        {
            get
            {
                // Gives -1 on bad text, which the Length check in btnCreate_Click then rejects
                // because it is below 15.
                var length = -1;
                if (System.Int32.TryParse(txtLength.Text, out length))
                {
                    return length;
                }
                else
                {
                    return -1;
                }
            }
        }

        public decimal? FullPrice
        {
            get
            {
                // Parses with the current culture and returns null, not -1, when parsing fails, so
                // FullPrice is treated as missing.
                var price = new decimal(-1);
                if (decimal.TryParse(txtPrice.Text, out price))
                {
                    return price;
                }
                else
                {
                    return null;
                }
            }
        }

        internal NewCourse(List<Category> categories, Course course = null)
        {
            this.course = null;

            this.InitializeComponent();

            this.course = course;

            if (categories != null)
            {
                // Copies the list so that removing the placeholder leaves the caller's list
                // unchanged.
                var c = categories.ToList();

                // An Id of -1 in the first entry marks a placeholder item that cannot be saved as
                // a real category, so it is dropped.
                if (categories.Count > 0 && categories[0].Id == -1)
                {
                    c.RemoveAt(0);
                }

                // A caller-supplied list keeps its own order, while a list fetched from the server
                // is sorted by name.
                cbCategories.ItemsSource = c;

                cbCategories.SelectedIndex = 0;
            }
            else
            {

                var categoriesRequest = new GetCategories();
                // populate fields with categories
                ApiCommunicator.SendRequest<GetCategories>(categoriesRequest, ((i) =>
                {
                    // The reply is applied through the window's Dispatcher because the handler
                    // sets combo box contents.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var c = i.Categories.ToList();

                        if (i.Categories.Count > 0 && i.Categories[0].Id == -1)
                        {
                            c.RemoveAt(0);
                        }

                        cbCategories.ItemsSource = c.OrderBy(y => y.Name);

                        // Selects the first category as the default. In edit mode it is then
                        // replaced by the course's own category when a match exists.
                        cbCategories.SelectedIndex = 0;
                        if (this.course != null)
                        {
                            // An edited course keeps its own category, now that the list holds it.
                            cbCategories.SelectedItem = c.FirstOrDefault(y => y.Id == this.course.CategoryId) ?? cbCategories.SelectedItem;
                        }
                    }));
                }));
            }

            var languagesRequest = new GetLanguages();
            // populate fields with languages
            ApiCommunicator.SendRequest<GetLanguages>(languagesRequest, ((i) =>
            {
                // Languages are always fetched, whichever mode the window is in.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    cbLanguages.ItemsSource = i.Response;
                    if (this.course != null)
                    {
                        // Matches the course's LanguageId against the loaded Country items and
                        // leaves nothing selected if none matches.
                        cbLanguages.SelectedItem = cbLanguages.Items.OfType<Country>().Where(y => y.Id == this.course.LanguageId).FirstOrDefault();
                    }
                    else
                    {
                        cbLanguages.SelectedIndex = 0;
                    }
                }));
            }));

            if (this.course != null)
            {
                this.txtName.Text = this.course.Name;
                this.txtCode.Text = this.course.Code;
                this.txtCurrency.Text = this.course.Currency;
                this.txtDescription.Text = this.course.Description;
                this.txtLength.Text = this.course.Length.ToString();
                this.txtLevels.Text = this.course.LevelsCount.ToString();
                // A stored -1 is shown as an empty box. An unchanged box then parses back to -1
                // through MaxNumOfStudents.
                this.txtMaxNumOfStudents.Text = this.course.MaxStudentsCount == -1 ? "" : this.course.MaxStudentsCount.ToString();
                this.txtPrice.Text = this.course.FullPrice.ToString();
                this.cbAgeRange.SelectedItem = this.cbAgeRange.Items.OfType<AgeRange>().Where(i => i.Id == this.course.AgeRangeId).FirstOrDefault();
                this.cbAutoApprove.IsChecked = this.course.AutoApprove;
                // The category is matched against the items present at this moment. When
                // categories are fetched from the server, ItemsSource is set later on the
                // dispatcher, which then selects the course's category itself.
                this.cbCategories.SelectedItem = this.cbCategories.Items.OfType<Category>().Where(i => i.Id == this.course.CategoryId).FirstOrDefault();
                this.cbHasTrial.IsChecked = this.course.HasTrialLevel;
                this.cbType.SelectedItem = this.cbType.Items.OfType<CourseType>().Where(i => i.Type == this.course.Type).FirstOrDefault();
                // The type cannot be changed while editing.
                this.cbType.IsEnabled = false;
                this.txtPayPalFormAddress.Text = this.course.PayPalFormAddress;
                // First requires the stored limit to be one of the listed TimeValue minutes and
                // throws if none matches.
                this.txtSignInTime.SelectedItem = this.txtSignInTime.Items.OfType<TimeValue>().Where(i => i.Minutes == course.SignInTimeLimit).First();
                this.txtSignOutTime.SelectedItem = this.txtSignOutTime.Items.OfType<TimeValue>().Where(i => i.Minutes == course.SignOutTimeLimit).First();
                // Only one of Create and Edit is shown. Both are wired to btnCreate_Click, which
                // uses the course field to decide between POST and PUT.
                this.btnCreate.Visibility = System.Windows.Visibility.Hidden;
                this.btnEdit.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.btnEdit.Visibility = System.Windows.Visibility.Hidden;
                this.btnCreate.Visibility = System.Windows.Visibility.Visible;
            }

            // Applies the group visibility for the initially selected type, now that
            // InitializeComponent has created the named groups.
            this.cbType_SelectionChanged(null, null);
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // Builds a new Course from the form in both modes. In edit mode it is sent in place of
            // the passed-in object.
            var course = new Course();
            course.Length = this.Length;
            course.LevelsCount = this.LevelsCount;
            course.MaxStudentsCount = this.MaxNumOfStudents;
            course.Name = this.txtName.Text;
            course.CategoryId = (this.cbCategories.SelectedItem as Category).Id;
            course.LanguageId = (this.cbLanguages.SelectedItem as Country).Id;
            course.HasTrialLevel = this.cbHasTrial.IsChecked.Value;
            course.Type = (this.cbType.SelectedItem as CourseType).Type;
            course.Description = this.txtDescription.Text;
            course.AgeRangeId = (this.cbAgeRange.SelectedItem as AgeRange).Id;
            course.Currency = this.txtCurrency.Text;
            course.Code = this.txtCode.Text;
            course.AutoApprove = this.cbAutoApprove.IsChecked.Value;
            course.PayPalFormAddress = this.txtPayPalFormAddress.Text;
            // Only PAYPAL courses carry a price, and every other type sends null.
            course.FullPrice = course.Type == "PAYPAL" ? this.FullPrice : null;
            course.SignInTimeLimit = this.SignInTimeLimit;
            course.SignOutTimeLimit = this.SignOutTimeLimit;
            if (this.course != null)
            {
                course.IsActive = course.IsActive;
            }
            else
            {
                course.IsActive = true;
            }

            // The checks run in this order and show one message for the first failure only.
            // Nothing is sent unless every check passes.
            if (course.Length < 15)
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("Length must be 15 or more."));
            }
            else if (course.Type == "PAYPAL" && !(course.FullPrice > 0))
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("Price must be 1 or more."));
            }
            else if (course.Type == "PAYPAL" && String.IsNullOrWhiteSpace(course.PayPalFormAddress))
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("PayPal address must be filled."));
            }
            else if (course.Type == "PAYPAL" && !course.PayPalFormAddress.StartsWith("http", StringComparison.Ordinal))
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("PayPal address is invalid. It must begin with http:// or https://"));
            }
            else if (String.IsNullOrWhiteSpace(course.Name))
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("Name must be filled."));
            }
            else if (course.Type == "PAYPAL" && String.IsNullOrWhiteSpace(course.Currency))
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("Currency must be filled."));
            }
            else if (course.Type == "CODE" && String.IsNullOrWhiteSpace(course.Code) && this.course == null)
            {
                System.Windows.MessageBox.Show(Rennorel.I18n.T._("Code must be filled."));
            }
            else
            {
                // Clears the code for every other type so that leftover text in the hidden code
                // box is not sent.
                if (course.Type != "CODE")
                {
                    course.Code = null;
                }

                if (this.course == null)
                {
                    var request = new PostCourse()
                    {
                        Course = course
                    };

                    // On success the window closes. On failure the response content is checked for
                    // known markers before the generic message is shown.
                    ApiCommunicator.SendRequest<PostCourse>(request, ((i) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                    }), ((i) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // "fwords" and "trial_course" are exact content strings from the
                            // server that select specific messages. Any other content gets the
                            // generic error.
                            if(i.Content == "fwords")
                            {
                                MessageBox.Show(Rennorel.I18n.T._("The course was not created. Check the provided course information if it does not contain improper words."));
                                return;
                            }
                            else if(i.Content == "trial_course")
                            {
                                MessageBox.Show(Rennorel.I18n.T._("You can create just one course in the trial mode."));
                                return;
                            }
                            MessageBox.Show(Rennorel.I18n.T._("Error while saving."));
                        }));
                    }));
                }
                else
                {
                    // Copies the Id so the PUT targets the edited course, and copies IsActive so
                    // the edit does not change its active state.
                    course.Id = this.course.Id;
                    course.IsActive = this.course.IsActive;
                    var request = new PutCourse()
                    {
                        Course = course
                    };

                    // Follows the same callback pattern as the create request, with a different
                    // message for the "fwords" case.
                    ApiCommunicator.SendRequest<PutCourse>(request, ((i) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                    }), ((i) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (i.Content == "fwords")
                            {
                                MessageBox.Show(Rennorel.I18n.T._("The course was not changed. Check the provided course information if it does not contain improper words."));
                                return;
                            }
                            else if (i.Content == "trial_course")
                            {
                                MessageBox.Show(Rennorel.I18n.T._("You can create just one course in the trial mode."));
                                return;
                            }
                            MessageBox.Show(Rennorel.I18n.T._("Error while saving."));
                        }));
                    }));
                }
            }


        }

        private void intTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var v = 0;
            // Rejects any input chunk that is not a whole integer. For example, "5" is let
            // through, while "a" and "-" are blocked.
            if (!int.TryParse(e.Text, out v))
            {
                e.Handled = true;
            }
        }

        private void decimalTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Empty input is blocked.
            if (e.Text.Length < 1)
            {
                e.Handled = true;
            }
            else
            {
                // if not numeric or if decimal separator already exists
                if (e.Text == "." || e.Text == ",")
                {
                    // Either separator counts, so with "12.5" already typed, a "," is blocked too.
                    if ((sender as TextBox).Text.Contains('.') || (sender as TextBox).Text.Contains(','))
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // Only the first character is tested for a digit. Apart from that, only "." and
                // "," are allowed through.
                e.Handled = !char.IsDigit(e.Text[0]) && !(e.Text == ".") && !(e.Text == ",");
            }
        }

        private void cbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedType = this.cbType.SelectedItem as CourseType;
            // Does nothing until all three groups exist, so calls made before the named elements
            // are assigned are skipped.
            if (!(this.groupCode != null && this.groupFree != null && this.groupPricing != null))
            {
                return;
            }
            
            // Each type shows exactly one group: FREE shows groupFree, PAYPAL shows groupPricing,
            // and any other type shows groupCode.
            if (selectedType.Type == "FREE")
            {
                this.groupPricing.Visibility = System.Windows.Visibility.Hidden;
                this.groupFree.Visibility = System.Windows.Visibility.Visible;
                this.groupCode.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (selectedType.Type == "PAYPAL")
            {
                this.groupPricing.Visibility = System.Windows.Visibility.Visible;
                this.groupFree.Visibility = System.Windows.Visibility.Hidden;
                this.groupCode.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.groupPricing.Visibility = System.Windows.Visibility.Hidden;
                this.groupFree.Visibility = System.Windows.Visibility.Hidden;
                this.groupCode.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving anything.
            this.Close();
        }
    }
}
