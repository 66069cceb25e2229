/*
 * Shows a purchase prompt window. Later just closes it, while Buy opens a shop page chosen by the
 * current language setting, tells the user a restart applies the license, then closes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using NorriLia.App;
using Rennorel.I18n;

namespace NorriLia.WPF.Windows
{
    class LevelItem
    {
        /// <summary>
        /// A level of 0 marks the trial entry, which shows the fixed LevelTrialText label.
        /// </summary>
        public bool IsTrialLevel { get { return Level == 0; } }
        public int Level { get; set; }
        public String LevelText { get; set; }
        public String LevelTrialText { get { return "Trial"; } }
    }

    
    /// <summary>
    /// Interaction logic for BuyInfo.xaml
    /// </summary>
    public partial class BuyInfo : Window
    {
        public BuyInfo()
        {
            InitializeComponent();
        }

        private void btnLater_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.shop.example/" + ApplicationSettings.Language + "/home/buy");
            // MessageBox.Show is modal, so Close runs only after the user dismisses this notice.
            MessageBox.Show(T._("You will be notified when we receive payment. To apply the license you have to restart the NorriLia application."));
            Close();
        }
    }
}
