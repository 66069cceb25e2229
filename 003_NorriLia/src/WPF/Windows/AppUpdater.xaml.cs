/*
 * Downloads an update from a URL into a GUID-named file in a "montmp" temp folder and moves a
 * progress bar as bytes arrive. When the download ends, it adds the extension of the server's
 * Content-Disposition file name, starts the file and shuts the application down. A failure or a
 * missing header shows an error and shuts down instead. WebClient events hand UI work to the
 * Dispatcher. The WebClient and localName are shared fields, so each window serves one download.
 */
namespace NorriLia.WPF.Windows
{
    using System.Windows;
    using System.Diagnostics;
    using System.IO;
    using System;
    using System.Net;
    using System.ComponentModel;
    using RestSharp;
    using System.Net.Mime;
    using System.Threading.Tasks;

    public partial class AppUpdater : Window
    {
        internal AppUpdater()
        {
            InitializeComponent();
        }

        private WebClient wc = new WebClient();
        private string localName;
        public void UpdateApp(string url)
        {
            // The task only sets up and starts the download, because DownloadFileAsync returns at
            // once and the rest runs in the event handlers.
            Task t = new Task(() =>
                            {
                                if (!Directory.Exists(Path.Combine(Path.GetTempPath(), "montmp")))
                                {
                                    Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "montmp"));
                                }

                                // The file has no extension yet, and the GUID keeps it from
                                // clashing with earlier downloads.
                                localName = Path.Combine(Path.GetTempPath(), "montmp", Guid.NewGuid().ToString());
                                // With no proxy, the request goes straight to the server.
                                wc.Proxy = null;
                                wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                                wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                                wc.DownloadFileAsync(new Uri(url), localName);
                            });

            t.Start();
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download, or one sent with no file name, gives nothing to start.
            var disposition = e.Error == null ? wc.ResponseHeaders["Content-Disposition"] : null;
            if (disposition == null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, Rennorel.I18n.T._("Error while updating the application."), "NorriLia", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                }));
                return;
            }
            // For "attachment; filename=setup.msi" this gives "setup.msi", whose extension ".msi"
            // turns the file into "<guid>.msi".
            var filename = new ContentDisposition(disposition).FileName;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The rename comes before starting, so the started file carries the server's
                // extension.
                File.Move(localName, localName + Path.GetExtension(filename));
                Process.Start(localName + Path.GetExtension(filename));
                Application.Current.Shutdown();
            }));
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                                                        {
                                                            // For example, 512 of 2048 bytes fills a quarter of
                                                            // the bar.
                                                            this.pgUpdate.Maximum = e.TotalBytesToReceive;
                                                            this.pgUpdate.Value = e.BytesReceived;
                                                        }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Each close request is cancelled, so the user can't dismiss the window while the
            // update runs.
            e.Cancel = true;
        }
    }
}
