/*
 * Negates a boolean binding value in one direction only; the cast throws when the value is null or
 * not a bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorbeNix.Converters
{
    /// <summary>
    /// Turns a bool into its opposite (App.xaml's BooleanInverter).
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws, so use this converter only in one-way bindings.
            throw new NotImplementedException();
        }
    }
}
