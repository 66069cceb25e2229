/*
 * A modal prompt that shows a message beside the system warning icon and offers two buttons. Each
 * button records its choice in Tag and closes the window, so the choice can be read once it has
 * closed.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace NorriLia.WPF.UI
{
    /// <summary>
    /// Interaction logic for NotEnoughCreditMessage.xaml
    /// </summary>
    public partial class NotEnoughCreditMessage : Window
    {
        public NotEnoughCreditMessage ( string message )
        {
            InitializeComponent ( );

            // The stock Windows warning icon is converted from its icon handle into a WPF bitmap,
            // at its natural size.
            this.img.Source = Imaging.CreateBitmapSourceFromHIcon ( SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions ( ) );
            this.txtText.Text = message;
        }

        private void Button_Click ( object sender, RoutedEventArgs e )
        {
            this.Tag = false;
            this.Close ( );
        }

        private void btnBuy_Click ( object sender, RoutedEventArgs e )
        {
            // Tag is true only after the buy button. The other button stores false, and closing
            // any other way leaves Tag at its default of null.
            this.Tag = true;
            this.Close ( );
        }
    }
}
