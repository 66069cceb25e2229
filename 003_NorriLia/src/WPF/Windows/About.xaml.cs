/*
 * About window that fills in a version string, the current year and a license line: the license
 * date if one is set, otherwise the trial end 30 days after sign-up, otherwise an unlicensed note,
 * with labels translated through T._.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Rennorel.I18n;

namespace NorriLia.WPF.Windows
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            this.txtVersion.Text = string.Format("1.{0}", 38);
            this.txtDate.Text = string.Format(" {0} ", DateTime.Now.Year);
            if (License.LicensedTo != null)
            {
                this.txtLicense.Text = T._("Licensed To") + " " + License.LicensedTo.Value.ToShortDateString();
            }
            else if (License.IsInTrial)
            {
                this.txtLicense.Text = T._("Trial Version To") + " " + License.SignedUp.AddDays(30).ToShortDateString();
            }
            else
            {
                this.txtLicense.Text = T._("Unlicensed");
            }
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the web address through the system's default handler.
            System.Diagnostics.Process.Start("http://www.vendor-site.example");
        }
    }
}
