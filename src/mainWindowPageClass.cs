/*
 * Provides an abstract page type requiring a data reload method, a one-way WPF converter that
 * colors numbers by their sign, and a holder pairing a stored date string with its display text.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Toolkit.Wpf.UI.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Globalization;
using static Caldelix.@global;

namespace Caldelix {
	public abstract class mainWindowPageClass:Page {

		public abstract void reloadControllerData(bool isInitialization=false);

	}

	class numberBackgroundConverter:IValueConverter {
		public object Convert(object value,Type targetType,object parameter,CultureInfo culture) {
			double? n=anyToDouble(value);
			Color returnColor=Color.FromArgb(g_color_green.A,g_color_green.R,g_color_green.G,g_color_green.B);
			// A null or zero result from anyToDouble yields black; otherwise -3 becomes red and 5
			// stays green.
			if((n==null)||(n==0)) {
				return new SolidColorBrush(Colors.Black);
			}
			if(n<0) {
				returnColor=Color.FromArgb(g_color_red.A,g_color_red.R,g_color_red.G,g_color_red.B);
			}
			return new SolidColorBrush(returnColor);
		}
		public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture) {
			// Only one-way bindings are supported; writing a value back throws.
			throw new NotSupportedException();
		}
	}

	public class positionDateClass {
		/// <summary>
		/// Both strings start empty rather than null.
		/// </summary>
		private string _dbDate="";
		private string _presentationDate="";
		public string dbDate { get { return _dbDate; } set { _dbDate=value; } }
		public string presentationDate { get { return _presentationDate; } set { _presentationDate=value; } }
	}

}
