/*
 * Turns a month's up/down class string into a translucent background brush: green for "UP" in any
 * letter case, and red for any other value.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

using Caldelix.Global;

namespace Caldelix
{
    public class recapMonthBackgroundConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a non-null string, because the cast and ToUpper below depend
            // on it.
            string strClass = (string)value;
            SolidColorBrush brush = new SolidColorBrush();

            if (strClass.ToUpper() == "UP")
            {
                // An alpha of 80 out of 255 makes the global green about 31% opaque while keeping
                // its RGB channels.
                brush.Color = Color.FromArgb(80, @global.g_color_green.R, @global.g_color_green.G, @global.g_color_green.B);
            }
            else
            {
                brush.Color = Color.FromArgb(80, @global.g_color_red.R, @global.g_color_red.G, @global.g_color_red.B);
            }

            return brush;
        }

        // No need to implement converting back on a one-way binding
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
} // End namespace
