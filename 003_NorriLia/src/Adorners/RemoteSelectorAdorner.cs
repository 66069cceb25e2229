using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using NorriLia.Drawing;
using NorriLia.Tools;

namespace NorriLia.Adorners
{
    /// <summary>
    /// Shows that a partner has selected the tool: a frame around it with the partner's handle
    /// (the tool's LastSelectionOwner) above. It takes no clicks.
    /// </summary>
    public class RemoteSelectorAdorner : Adorner
    {
        ITool tool;

        /// <summary>
        /// canvas and board are the tool's; the frame needs only the tool.
        /// </summary>
        public RemoteSelectorAdorner(UIElement tool, Canvas canvas, Board board)
            : base(tool)
        {
            this.tool = (ITool)tool;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The frame follows what the tool draws, so a shape of points drawn left of or above its
        /// position is framed too.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(AdornedElement);
            if (bounds.IsEmpty)
                bounds = new Rect(AdornedElement.RenderSize);

            drawingContext.DrawRectangle(null, new Pen(Brushes.OrangeRed, 1.5), bounds);
            if (!string.IsNullOrEmpty(tool.LastSelectionOwner))
            {
                var text = new FormattedText(tool.LastSelectionOwner, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 11, Brushes.OrangeRed, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(text, new Point(bounds.Left, bounds.Top - text.Height));
            }
        }
    }
}
