/*
 * Turns a bound value into a background brush: red when it converts to a number above 0.5, and
 * green otherwise, for one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;


namespace Caldelix
{
    class diversificationBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? dblValue = @global.anyToDouble(value);

            // A null from anyToDouble makes the lifted > comparison false, so null falls through
            // to green, as does exactly 0.5.
            if (dblValue > .5) return new SolidColorBrush(System.Windows.Media.Color.FromArgb(@global.g_color_red.A,
                @global.g_color_red.R,
                @global.g_color_red.G,
                @global.g_color_red.B));

            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(@global.g_color_green.A,
                @global.g_color_green.R,
                @global.g_color_green.G,
                @global.g_color_green.B));

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so bindings using this converter must not write
            // back.
            throw new NotSupportedException();
        }
    }
}
