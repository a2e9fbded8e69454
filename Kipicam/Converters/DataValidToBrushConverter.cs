/*
 * Turns a boolean validity flag into a brush for bindings: true gives lime green and false gives
 * red, while converting back just yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Home.Converters
{
    [ValueConversion(typeof(bool), typeof(Brush))]   
    public class DataValidToBrushConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a direct cast, so a null or non-boolean value throws here instead of getting
            // a default colour.
            bool isValid = (bool)value;
            if (isValid)
            {
                return new SolidColorBrush(Colors.LimeGreen);
            }
            else
            {
                return new SolidColorBrush(Colors.Red);
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
