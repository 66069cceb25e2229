/*
 * Extends the WPF Canvas with one bindable boolean, ZoomingVisible, which defaults to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorriLia.Drawing
{
    public class ExpandableCanvas : Canvas
    {
        /// <summary>
        /// Registered as a dependency property so the flag can be bound or styled; the wrapper
        /// below only forwards to it.
        /// </summary>
        public static readonly DependencyProperty ZoomingVisibleProperty =
            DependencyProperty.Register("ZoomingVisible", typeof(bool),
            typeof(ExpandableCanvas), new PropertyMetadata(true));
        public bool ZoomingVisible
        {
            get { return (bool)GetValue(ZoomingVisibleProperty); }
            set { SetValue(ZoomingVisibleProperty, value); }
        }
    }
}
