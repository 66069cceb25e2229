/*
 * A triangle shape whose stroke, fill and dash settings pass through to the inner geometry
 * element, and which saves and loads only the standard tool parameters.
 */
using System.Windows.Media;
using NorriLia.Drawing.IO;
using System.Windows.Controls;
using NorriLia.Drawing;
using System.Xml.Linq;
using System.Windows;

namespace NorriLia.Tools
{
    /// <summary>
    /// Interaction logic for Triangle.xaml
    /// </summary>
    [Tool(Tool.Triangle)]
    public partial class Triangle : ToolBase, IVersionedLoadSave
    {
        public Triangle()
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
                return (geometry.Stroke as SolidColorBrush) != null ? (geometry.Stroke as SolidColorBrush).Color : Brushes.Transparent.Color;
            }
            set { geometry.Stroke = new SolidColorBrush(value); }
        }
        public override NorriLia.Drawing.StrokeType StrokeType
        {
            get { return strokeType; }
            set
            {
                strokeType = value;
                // The dash pattern for the stroke type comes from StrokeTypeCache and is wrapped
                // in a new DoubleCollection.
                geometry.StrokeDashArray = new DoubleCollection(StrokeTypeCache.Get(strokeType));
            }
        }
        public override System.Windows.Media.Color? FillColor
        {
            get
            {
                // A missing fill and a brush that is not solid both read as the transparent color.
                return (geometry.Fill as SolidColorBrush) != null
                    ? (geometry.Fill as SolidColorBrush).Color : Brushes.Transparent.Color;
            }
            set
            {
                // A null value clears the fill entirely, while the image and text tools set a
                // transparent brush instead; the getter reads both cases as transparent.
                if (value != null)
                    geometry.Fill = new SolidColorBrush((Color)value);
                else
                    geometry.Fill = null;
            }
        }

        XElement _SaveV1()
        {
            XElement el = new XElement(Tool.Triangle.ToString());
            this.SerializeStandardParams(el);
            return el;
        }
        void _LoadV1(XElement element, Board parent)
        {
            this.DeserializeStandardParams(element);
        }
        /// <summary>
        /// Passes straight through to the private save method; loading does the same below.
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
