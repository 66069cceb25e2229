/*
 * Turns a course name into a visibility for one-way bindings: a null, empty or whitespace name
 * collapses the element, and any other text shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorriLia.WPF.UI
{
    public class EmptyCourseNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is neither null nor a string throws an InvalidCastException here.
            string input = (string)value;
            if (string.IsNullOrWhiteSpace(input))
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so the binding cannot write a value back.
            throw new NotSupportedException();
        }
    }
}
