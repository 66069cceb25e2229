/*
 * Lets the user pick a PNG, JPG or BMP file, shows it in this control, sends the file to the
 * session, and restores the image when a board is loaded. A file the user picks goes through
 * SetImage, which copies it into the session temp directory. Names from a saved board are resolved
 * against that same directory, so saving stores only the file name. The stroke, fill and dash
 * properties pass through to the inner geometry element. Remote transfer progress appears through
 * SetRemoteSettingProgress, and RemoteSettingDone hides it again.
 */
using System;
using NorriLia.Drawing.IO;
using System.Windows.Controls;
using System.IO;
using NorriLia.Drawing;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using NorriLia.App.Protocol;
using Rennorel.I18n;
using NorriLia.App;
using NorriLia.WPF;

namespace NorriLia.Tools
{
    [Tool(Tool.Image)]
    public partial class Image : ToolBase, IVersionedLoadSave
    {
        public Image()
        {
            InitializeComponent();
        }
        
        public override double StrokeThickness
        {
            get { return geometry.StrokeThickness; }
            set { this.geometry.StrokeThickness = value; }
        }
        public override System.Windows.Media.Color StrokeColor
        {
            get 
            {
                // A stroke that is not a SolidColorBrush, or no stroke at all, reads as the
                // transparent color.
                return (geometry.Stroke as SolidColorBrush) != null
                    ? (geometry.Stroke as SolidColorBrush).Color : Brushes.Transparent.Color; 
            }
            set { geometry.Stroke = new SolidColorBrush(value); }
        }
        public override NorriLia.Drawing.StrokeType StrokeType
        {
            get { return strokeType; }
            set 
            {
                strokeType = value;
                // The dash pattern for the chosen stroke type comes from StrokeTypeCache and is
                // wrapped in a new DoubleCollection for the geometry.
                geometry.StrokeDashArray = new DoubleCollection(StrokeTypeCache.Get(strokeType));
            }
        }
        public override System.Windows.Media.Color? FillColor
        {
            get
            {
                return (geometry.Fill as SolidColorBrush) != null
                    ? (geometry.Fill as SolidColorBrush).Color : Brushes.Transparent.Color;
            }
            set
            {
                // A null fill becomes the transparent brush, so the getter then reports the
                // transparent color rather than null.
                if (value != null)
                    geometry.Fill = new SolidColorBrush((Color)value);
                else
                    geometry.Fill = Brushes.Transparent;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Double-clicking the control opens the file picker again, so the image can be
            // replaced.
            ShowOpenImageDialog();
        }

        public void ShowOpenImageDialog()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "PNG|*.png|JPG|*.jpg|BMP|*.bmp";

            // Mouse capture is held while the dialog is open, and every exit path below releases
            // it. OnMouseLeftButtonUp passes events on only while capture is held.
            CaptureMouse();
            if (dlg.ShowDialog() == true)
            {
                // A file over the size limit is rejected with a message before anything is copied,
                // shown or sent.
                if (!FileHelper.IsInFileSizeLimit(dlg.FileName))
                {
                    System.Windows.MessageBox.Show(T._("File have to be smaller than 5MB."));
                    ReleaseMouseCapture();
                    return;
                }
                // The image is shown locally first, with SetImage copying it into the session temp
                // directory. Then the same file is sent, tagged with this tool's name.
                SetImage(dlg.FileName);
                BoardParent.SkypeSession.SendFile(dlg.FileName, new NorriLia.App.Protocol.ImageSending() { ToolName = ToolName });
            }
			// A cancelled dialog also reaches this release.
			ReleaseMouseCapture();
        }

        public string GetImageFinalDestination()
        {
            // Only a BitmapImage source gives a path, and any other source or no source gives
            // null. AbsolutePath is the escaped form of the URI, so a space in the path comes back
            // as %20.
            if (img.Source as BitmapImage != null)
            {
                return (img.Source as BitmapImage).UriSource.AbsolutePath;
            }
            return null;
        }

        public void SetImage(string filename, bool isRemoteSetting = false, Board parent = null)
        {
            BitmapImage bitmap = new BitmapImage();

            string filePath = filename;

            // The board this control is attached to is used first, and the parent argument is used
            // only when there is none, as when _LoadV1 passes it in.
            Board boardParent = BoardParent == null ? parent : BoardParent;

            // A rooted path picked locally is copied into the session temp directory, and the copy
            // is the file loaded. When isRemoteSetting is true, a rooted path is used as given.
            if(!isRemoteSetting && boardParent != null && Path.IsPathRooted(filename))
            {
                filePath = LoadSaveWorker.CopyFileToSessionTemp(filename, boardParent.SkypeSession.SessionName);
            }

            // A bare name, as written by _SaveV1, is looked up in the session temp directory, so
            // "a.png" becomes that directory plus "a.png". With no board the name stays relative,
            // the Uri constructor throws, and the catch absorbs it.
            if(!Path.IsPathRooted(filename) && boardParent != null)
            {
                filePath = Path.Combine(SkypeConnector.GetSessionTempDirectory(boardParent.SkypeSession.SessionName), filePath);
            }

            try
            {
                bitmap.BeginInit();
                // OnLoad decodes the whole file during EndInit, so the bitmap does not keep
                // reading from the file afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(filePath);
                bitmap.EndInit();

                // The source and background change only after decoding succeeds, so any failure
                // leaves the previous image in place.
                img.Source = bitmap;
                grid.Background = Brushes.Transparent;
            }catch { }
        }

        /// <summary>
        /// The bar is shown and scaled to the full length, so 250000 of 1000000 displays as a
        /// quarter filled.
        /// </summary>
        public void SetRemoteSettingProgress(long actualLength, long fullLength)
        {
            pgRemoteSetting.Visibility = System.Windows.Visibility.Visible;
            pgRemoteSetting.Maximum = fullLength;
            pgRemoteSetting.Value = actualLength;
        }

        public void RemoteSettingDone()
        {
            pgRemoteSetting.Visibility = System.Windows.Visibility.Hidden;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A button-up event goes to the base class only while this control holds mouse
            // capture, and is dropped otherwise.
            if (!IsMouseCaptured) return;
            base.OnMouseLeftButtonUp(e);
        }

        public override double InitialHeight
        {
            // The getter always returns 40. A value given to the setter goes to the base class but
            // does not change what this property reports.
            get { return 40; }
            set { base.InitialHeight = value; }
        }

        public override double InitialWidth
        {
            // In the same way, the width always reads as 70.
            get { return 70; }
            set { base.InitialWidth = value; }
        }

        internal override void OnInsertedAction(OnInsertedActionParams prms)
        {
            // Inserting an image opens the file picker at once, then asks for the new control to
            // be selected and switches the active tool to the selector.
            ShowOpenImageDialog();
            prms.SelectControl = true;
            MainWindow.ViewModel.SelectedTool = Tool.Selector;
        }

        XElement _SaveV1()
        {
            XElement el = new XElement(Tool.Image.ToString());
            this.SerializeStandardParams(el);
            
            if (img.Source as BitmapImage != null)
            {
                // Only the file name is stored, not its folder, so loading depends on SetImage
                // finding the file in the session temp directory.
                string filename = Path.GetFileName((img.Source as BitmapImage).UriSource.OriginalString);
                el.Add(new XAttribute("src", filename));
            }
            return el;
        }
        void _LoadV1(XElement element, Board parent)
        {
            this.DeserializeStandardParams(element);

            // Without a src attribute, only the standard parameters are restored and no image is
            // shown.
            if(element.Attribute("src") != null)
            {
                SetImage(element.Attribute("src").Value, false, parent);
            }
        }


        /// <summary>
        /// The explicit interface members pass straight through to the private save and load
        /// methods.
        /// </summary>
        XElement IVersionedLoadSave._SaveV1()
        {
            return _SaveV1();
        }

        void IVersionedLoadSave._LoadV1(XElement element, Board parent)
        {
            _LoadV1(element, parent);
        }
    }
}
