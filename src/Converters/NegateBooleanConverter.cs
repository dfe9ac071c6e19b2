using System;
using System.Globalization;
using Xamarin.Forms;

namespace NewsChannels.Converters
{
    /// <summary>
    /// This class is used to convert in UI the values of one boolean to another.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negates the value only when the parameter is the exact string "Inverse". Any other
            // parameter passes the bool through unchanged.
            if (parameter as string == "Inverse")
            {
                return !(bool)value;
            }
            else
            {
                return (bool)value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Applies the same rule on the way back, so an inverted two-way binding returns the
            // original value.
            if (parameter as string == "Inverse")
            {
                return !(bool)value;
            }
            else
            {
                return (bool)value;
            }
        }
    }
}
