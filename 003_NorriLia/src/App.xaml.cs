using System;
using System.IO;
using System.Windows;
using Rennorel.I18n;

namespace NorriLia
{
    /// <summary>
    /// Not named App: inside NorriLia that name is the namespace NorriLia.App (App.SkypeConnector).
    /// </summary>
    public partial class NorriLiaApplication : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Translator reads these once, on its first use, and UICommands' fields already call
            // T._ when MainWindow's menu is built, so they are set before any window.
            I18nSettings.LocalizationFilesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization");
            I18nSettings.LocalizationCulture = ApplicationSettings.Language;
            Net.ApiCommunicator.ApiUrl = ApplicationSettings.ApiUrl;

            // Made before the notifier's window can be, so it is the application's MainWindow.
            var window = new MainWindow();
            MainWindow = window;
            CourseNotifier.StartThread();
            window.Show();
        }
    }
}
