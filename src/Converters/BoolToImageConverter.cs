/*
 * Returns one of two image file names for a bool: true gives the collapse icon and false the
 * expand icon. Conversion works one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NewsChannels.Converters
{
    public class BoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or not a bool.
            if ((bool)value)
            {
                return "collapseIcon.png";
            }
                
            return "expandIcon.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
