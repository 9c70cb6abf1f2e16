/*
 * Exposes the shared global g_listRecapMonth for binding. It returns the global collection itself,
 * so whatever rebuilds that list changes what the view shows.
 */
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Data;
using System.Collections.ObjectModel;

using Caldelix.Global;

namespace Caldelix
{
    public class recapMonthViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        public ObservableCollection<recapMonth> recapMonths
        {
            get {return @global.g_listRecapMonth;} 
        }

    }
    
}
