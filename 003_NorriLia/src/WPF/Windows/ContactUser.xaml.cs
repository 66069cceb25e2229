using NorriLia.Net;
using NorriLia.Net.Api;
using RestSharp;
using System.Windows;

namespace NorriLia.WPF.Windows
{
    /// <summary>
    /// Interaction logic for ContactUser.xaml
    /// </summary>
    public partial class ContactUser : Window
    {
        /// <summary>
        /// Both callbacks below count completions in msgCounter; in refund mode the window closes
        /// only after the message and the refund request have each succeeded, so the count must
        /// reach exactly 2. Another attempt sends again only what has not succeeded yet.
        /// </summary>
        private long targetUserId;
        private bool isRefund = false;
        private int msgCounter = 0;
        private bool messageSent = false;
        private bool refundRequested = false;

        public ContactUser(long targetUserId, bool isRefund = false)
        {
            InitializeComponent();
            this.isRefund = isRefund;
            this.targetUserId = targetUserId;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string Message
        {
            get => txtMessage.Text;
            set => txtMessage.Text = value;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            pg.Visibility = Visibility.Visible;
            var req = new PostMessage();
            req.Message = txtMessage.Text;
            req.TargetUserId = this.targetUserId;
            // The callbacks run off the UI thread, so every touch of the window goes through
            // Dispatcher.BeginInvoke.
            // A failed request hides the progress bar and keeps the window open for another
            // attempt.
            System.Action<IRestResponse> sendingFailed = (err) =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    pg.Visibility = Visibility.Hidden;
                    MessageBox.Show(Rennorel.I18n.T._("Error while sending."));
                }));
            };
            if (!messageSent)
            {
                ApiCommunicator.SendRequest(req, (i) =>
                {
                    messageSent = true;
                    // Without a refund only the message is sent, so its first success closes the
                    // window.
                    if ((isRefund && System.Threading.Interlocked.Increment(ref msgCounter) == 2) || (!isRefund))
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            Close();
                        }));
                }, sendingFailed);
            }
            if (isRefund && !refundRequested)
            {
                // TeacherId is an int, so the long id is cast down.
                ApiCommunicator.SendRequest(new PostRefundRequest { TeacherId = (int)targetUserId }, (i) =>
                {
                    refundRequested = true;
                    if (System.Threading.Interlocked.Increment(ref msgCounter) == 2)
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            Close();
                        }));
                }, sendingFailed);
            }
        }
    }
}
