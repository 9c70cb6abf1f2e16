using System;
using System.Globalization;
using System.Windows.Data;

namespace Caldelix
{
    public class StringToGlyphConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input must be null, the empty string or an entity of the form "&#x" plus four
            // hex digits plus ";". Characters 3 to 6 are the hex digits; for example "&#xe017;"
            // gives 0xE017.
            if (string.IsNullOrEmpty((string)value))
            {
                return null;
            }

            // the value looks like "&#xe017;" - pull out the hex code
            string hexCode = (value as string).Substring(3, 4);
            return (char)int.Parse(hexCode, NumberStyles.HexNumber);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
} // End namespace
