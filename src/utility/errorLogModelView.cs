/*
 * Holds the error log rows in a fixed ObservableCollection that views bind to through ColErrorLog.
 * Fill or clear it in place.
 */
using System.Collections.ObjectModel;


namespace Caldelix.utility
{
    public class errorLogModelView : Telerik.Windows.Controls.ViewModelBase
    {
        public ObservableCollection<errorLogClass> ColErrorLog
        {
            get {return _colErrorLog;}
        }
        ObservableCollection<errorLogClass> _colErrorLog = new ObservableCollection<errorLogClass>();
    }
}
