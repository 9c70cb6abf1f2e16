/*
 * Holds the diversification rows for binding. The getter always returns the same
 * ObservableCollection instance, so callers fill it in place and the view sees the changes.
 */
using System.Collections.ObjectModel;

namespace Caldelix
{
    class performanceDiversificationModelView
    {
        public ObservableCollection<performanceDiversificationClass> ColPerformanceDiversification
        {
            get {return _colPerformanceDiversification;}
        }
        ObservableCollection<performanceDiversificationClass> _colPerformanceDiversification = new ObservableCollection<performanceDiversificationClass>();
    }
} //End Namespace
