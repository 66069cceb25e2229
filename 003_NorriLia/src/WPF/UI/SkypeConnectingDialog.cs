/*
 * Startup dialog with three panels, of which each mode shows exactly one: web check, connecting,
 * and a prompt to start the messaging client. ShowConnectingToWebMode fetches a version number in
 * a background task; if it exceeds 38 an updater dialog opens, otherwise, or after any failure,
 * ShowConnectingMode runs. That mode checks in another task whether the client is running: if not,
 * the prompt panel appears and its button retries; if the check throws, an error is shown and the
 * application shuts down; on success the dialog closes and the main window opens its courses
 * dialog. Every panel change made from a task goes through Dispatcher.BeginInvoke, since the tasks
 * run off the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// Логика взаимодействия для SkypeConnectingDialog.xaml
    /// </summary>
    public partial class SkypeConnectingDialog : Window
    {
        public SkypeConnectingDialog()
        {
            InitializeComponent();
        }

        public void ShowConnectingToWebMode()
        {
            connectingToWeb.Visibility = Visibility.Visible;
            connectingToSkypePan.Visibility = Visibility.Hidden;
            runSkypePan.Visibility = Visibility.Hidden;

            StartConnectingToWeb();
        }

        private void StartConnectingToWeb()
        {
            // Runs on a background task so the blocking GetResponse call does not freeze the
            // window.
            var t = new Task(() =>
            {
                try
                {
                    //Проверка связи
                    var request = System.Net.WebRequest.Create(Net.ApiCommunicator.ApiUrl + "/vrs.php?chck");
                    var response = request.GetResponse();
                    var stream = response.GetResponseStream();
                    using (var sr = new System.IO.StreamReader(stream))
                    {
                        string str = sr.ReadToEnd();
                        // A body that is not an integer makes int.Parse throw, which lands in the
                        // catch below and is handled like a failed connection.
                        int ver = int.Parse(str);
                        // On this path ShowConnectingMode is never called; the updater is shown
                        // modally, owned by the main window.
                        if (ver > 38)
                        {
                            //autoupdate
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                WPF.Windows.AppUpdater au = new WPF.Windows.AppUpdater();
                                au.Owner = Application.Current.MainWindow;
                                au.UpdateApp(Net.ApiCommunicator.ApiUrl + "/vrs.php");
                                au.ShowDialog();
                            }));
                        }
                        else
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowConnectingMode();
                            }));
                    }
                }
                catch
                {
                    // After the message box closes, the dialog still moves on to connecting mode,
                    // so a failed web check does not stop startup.
                    MessageBox.Show(Rennorel.I18n.T._("Error while connecting to meeting-online.eu. The NorriLia application may not work as expected."), "NorriLia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowConnectingMode();
                    }));
                }
            });
            t.Start();
        }

        public void ShowConnectingMode()
        {
            connectingToWeb.Visibility = Visibility.Hidden;
            connectingToSkypePan.Visibility = Visibility.Visible;
            runSkypePan.Visibility = Visibility.Hidden;

            StartConnecting();
        }

        public void ShowRunSkypeMode()
        {
            connectingToWeb.Visibility = Visibility.Hidden;
            connectingToSkypePan.Visibility = Visibility.Hidden;
            runSkypePan.Visibility = Visibility.Visible;
        }

        private void StartConnecting()
        {
            var t = new Task(() =>
                {
                    try
                    {
                        // Returning here leaves the dialog open on the prompt panel until the user
                        // retries through Button_Click.
                        if (!App.SkypeConnector.CheckIfSkypeIsRunning())
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowRunSkypeMode();
                            }));
                            return;
                        }
                    }
                    catch (Exception x)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(
                                Rennorel.I18n.T._("Error while connecting to skype.")+ Environment.NewLine + Environment.NewLine + x.Message,
                                Rennorel.I18n.T._("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                            // A failing check is treated as fatal: the whole application shuts
                            // down once the error box closes.
                            Application.Current.Shutdown();
                        }));
                        return;
                    }
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The dialog closes first; if the main window is not a MainWindow, nothing
                        // further opens.
                        Close();
                        if (Application.Current.MainWindow is MainWindow)
                        {
                            (Application.Current.MainWindow as MainWindow).ShowCoursesDialog();
                        }
                    }));
                });
            t.Start();
        }

        /// <summary>
        /// Retry button on the prompt panel: switches back to connecting mode and repeats the
        /// running check.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ShowConnectingMode();
        }
    }
}
