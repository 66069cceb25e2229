/*
 * Lets the user pick an interface language from the codes in T.Cultures that this machine also
 * knows as a specific or installed Win32 culture, and shows each one by its native name with the
 * first letter capitalized. Codes are lowercased on both sides, so matching ignores case.
 * Confirming stores the chosen code in ApplicationSettings.Language and asks for a restart, while
 * the other button closes without saving.
 */
namespace NorriLia.WPF.Windows
{
    using System.Windows;
    using System.Linq;
    using System.Collections.Generic;
    using System.Dynamic;
    using Rennorel.WPF.Math;
    using System.Globalization;
    using Rennorel.I18n;

    public partial class AppSettings : Window
    {
        public AppSettings()
        {
            InitializeComponent();

            // Names are lowercased so that, e.g., "en-US" from T.Cultures matches "en-us" here.
            var allCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures).Select(i => i.Name.ToLowerInvariant());
            List<Lng> languages = T.Cultures.Where(i => allCultures.Contains(i.ToLowerInvariant()))
                                            .Select(i => new CultureInfo(i))
                                            .Select(i => new Lng() {Code = i.Name.ToLowerInvariant(), NativeName = i.NativeName.ToUpperFirstLetter()})
                                            .ToList(); 
                                      
            this.cbLanguages.ItemsSource = languages;
            // The stored language is matched ignoring case, and if no listed Lng matches,
            // FirstOrDefault gives null and nothing is selected.
            this.cbLanguages.SelectedValue = languages.Where(i => i.Code.ToLowerInvariant() == ApplicationSettings.Language.ToLowerInvariant())
                                                      .FirstOrDefault();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {            
            // With no language chosen, e.g. a stored one that is not listed, the setting stays.
            if (this.cbLanguages.SelectedValue is Lng)
                ApplicationSettings.Language = (this.cbLanguages.SelectedValue as Lng).Code.ToLowerInvariant();
            MessageBox.Show(T._("Restart the application to apply changes."));
            this.Close();
        }

        /// <summary>
        /// Closes without touching ApplicationSettings.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    public static class StringExts
    {
        /// <summary>
        /// Null or empty input gives an empty string, and otherwise only the first char is
        /// uppercased by the current culture, so "español" becomes "Español".
        /// </summary>
        public static string ToUpperFirstLetter(this string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            // convert to char array of the string
            char[] letters = source.ToCharArray();
            // upper case the first char
            letters[0] = char.ToUpper(letters[0]);
            // return the array made of the new char array
            return new string(letters);
        }
    }
}
