/*
 * Font editing panel for the current tool selection, plus the converters its bindings use. Element
 * holds the selected tools, and replacing it shows or hides the panel and its equation and font
 * sections. Each converter's Convert reads one property from the first tool only, so a mixed
 * selection displays the first tool's value. ConvertBack writes the edited value to every tool in
 * the FontController passed as the converter parameter and calls SendTextParamsMessage after each
 * one. Without a FontController parameter, ConvertBack changes nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorriLia.Tools;

namespace NorriLia.WPF.UI
{
	public partial class FontController : UserControl
    {
        /// <summary>
        /// ElementProperty dependency property
        /// </summary>
        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.Register("Element", typeof(ObservableCollection<ToolBase>), typeof(FontController),
                new PropertyMetadata(null, new PropertyChangedCallback(OnElementChanged)));

        public ObservableCollection<ToolBase> Element
        {
            get { return (ObservableCollection<ToolBase>)GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }

        /// <summary>
        /// Handles changes to the Element property.
        /// </summary>
        private static void OnElementChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The callback runs only when Element is replaced with another collection, not when
            // items are added to or removed from the same one.
            var target = d as FontController;
            var selectedTools = e.NewValue as ObservableCollection<ToolBase>;
            // Example: with three selected tools, one of them an Equation, both the equation
            // editor and the font panel show. With two tools that are both Equations, only the
            // equation editor shows. A null or empty selection collapses the whole control.
            if (selectedTools != null && selectedTools.Count() > 0)
            {
                // Where is deferred, so Any and Count each enumerate the selection again.
                var equations = selectedTools.Where(i => i is Equation);
                if (equations.Any())
                {
                    target.equationEditor.Visibility = Visibility.Visible;
                }
                else
                {
                    target.equationEditor.Visibility = Visibility.Collapsed;
                }

                if (equations.Count() == selectedTools.Count())
                {
                    target.panFontEditor.Visibility = Visibility.Collapsed;
                }
                else
                {
                    target.panFontEditor.Visibility = Visibility.Visible;
                }
                target.Visibility = Visibility.Visible;
            }
            else target.Visibility = Visibility.Collapsed;
        }

        public FontController()
        {
            InitializeComponent();
            // Assigning an empty collection runs OnElementChanged, so the control starts
            // collapsed.
            Element = new ObservableCollection<ToolBase>();
        }
    }

    public class FontWeightConverter : DependencyObject, System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedTools = value as ObservableCollection<ToolBase>;
            if (selectedTools != null)
            {
                if (selectedTools.Count() > 0)
                {
                    // Any weight other than Normal, such as SemiBold, reads as bold. A null or
                    // empty selection gives false.
                    return selectedTools[0].FontWeight != System.Windows.FontWeights.Normal;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a bool, because the unboxing cast throws on null or any
            // other type.
            var isBold = (bool)value;
            if (parameter is FontController)
            {
                var fc = parameter as FontController;
                if (fc.Element != null)
                {
                    foreach (var tool in fc.Element)
                    {
                        // Only Bold or Normal is written, so a SemiBold tool becomes Bold or
                        // Normal once toggled.
                        tool.FontWeight = isBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                        tool.SendTextParamsMessage();
                    }
                }
            }
            // Returns false regardless of isBold or of whether any tool changed.
            return false;
        }
    }

    public class FontStyleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedTools = value as ObservableCollection<ToolBase>;
            if (selectedTools != null)
            {
                if (selectedTools.Count() > 0)
                {
                    // Any style other than Normal, including Oblique, reads as italic.
                    return selectedTools[0].FontStyle != System.Windows.FontStyles.Normal;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isItalic = (bool)value;
            if (parameter is FontController)
            {
                var fc = parameter as FontController;
                if (fc.Element != null)
                {
                    foreach (var tool in fc.Element)
                    {
                        // As with weight, the value must be a bool, and only Italic or Normal is
                        // written to each tool.
                        tool.FontStyle = isItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                        tool.SendTextParamsMessage();
                    }
                }
            }
            return false;
        }
    }

    public class TextDecorationsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedTools = value as ObservableCollection<ToolBase>;
            if (selectedTools != null)
            {
                if (selectedTools.Count() > 0)
                {
                    // Only Underline reads as true. Null, strikethrough or other decorations read
                    // as false.
                    return selectedTools[0].TextDecorations == System.Windows.TextDecorations.Underline;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isUnderlined = (bool)value;
            if (parameter is FontController)
            {
                var fc = parameter as FontController;
                if (fc.Element != null)
                {
                    foreach (var tool in fc.Element)
                    {
                        // Turning underline off sets the decorations to null, which also removes
                        // any other decoration the tool had.
                        tool.TextDecorations = isUnderlined ? System.Windows.TextDecorations.Underline : null;
                        tool.SendTextParamsMessage();
                    }
                }
            }
            return false;
        }
    }

    public class ColorBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedTools = value as ObservableCollection<ToolBase>;
            if (selectedTools != null)
            {
                if (selectedTools.Count() > 0)
                {
                    // Returns the first tool's brush, or false for a null or empty selection.
                    return selectedTools[0].Foreground;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is FontController)
            {
                var fc = parameter as FontController;
                if (fc.Element != null)
                {
                    foreach (var tool in fc.Element)
                    {
                        // A value that is not a SolidColorBrush becomes null through the as cast,
                        // which clears each tool's Foreground.
                        tool.Foreground = value as System.Windows.Media.SolidColorBrush;
                        tool.SendTextParamsMessage();
                    }
                }
            }
            // Returns the Black brush whatever colour was applied.
            return System.Windows.Media.Brushes.Black;
        }
    }

    public class FontSizeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedTools = value as ObservableCollection<ToolBase>;
            if (selectedTools != null)
            {
                if (selectedTools.Count() > 0)
                {
                    // Returns the size as a double, or false when nothing is selected.
                    return selectedTools[0].FontSize;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is FontController)
            {
                var fc = parameter as FontController;
                if (fc.Element != null)
                {
                    foreach (var tool in fc.Element)
                    {
                        // The value must be numeric text. double.Parse uses the current thread
                        // culture rather than the culture argument, and non-numeric text such as
                        // "abc" throws FormatException. The text is parsed again for every tool.
                        tool.FontSize = double.Parse((string)value);
                        tool.SendTextParamsMessage();
                    }
                }
            }
            // Returns 10 whatever size was applied.
            return 10d;
        }
    }

    public class FontFamilyConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedTools = value as ObservableCollection<ToolBase>;
            if (selectedTools != null)
            {
                if (selectedTools.Count() > 0)
                {
                    // Returns the first tool's FontFamily, or false for a null or empty selection.
                    return selectedTools[0].FontFamily;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is FontController)
            {
                var fc = parameter as FontController;
                if (fc.Element != null)
                {
                    foreach (var tool in fc.Element)
                    {
                        // The direct cast throws InvalidCastException for any value that is not a
                        // FontFamily, such as a plain font name string. Null passes through and is
                        // assigned.
                        tool.FontFamily = (System.Windows.Media.FontFamily)value;
                        tool.SendTextParamsMessage();
                    }
                }
            }
            // Returns a new FontFamily built with the parameterless constructor, not the family
            // just applied.
            return new System.Windows.Media.FontFamily();
        }
    }
}
