/*
 * Defines one row comparing an investment's performance with its sector, plus a view model that
 * exposes those rows in an observable collection for binding. The row just holds values: perfDiff
 * is set by the caller, not worked out from perfInv and perfSector.
 */
using System.Collections.ObjectModel;

using Caldelix.Global;

namespace Caldelix
{
    public class performanceEquityOverSectorClass
    {
        public string symbol
        {
            get {return _symbol;}
            set {_symbol = value;}
        }
        private string _symbol = "";

        public string name
        {
            get { return _name; }
            set { _name = value;}
        }
        private string _name = "";

        public string sector
        {
            get { return _sector; }
            set { _sector = value;}
        }
        private string _sector = "";

        public double perfInv
        {
            get { return _perfInv; }
            set { _perfInv = value;}
        }
        private double _perfInv = 0.0;

        public double perfSector
        {
            get { return _perfSector; }
            set { _perfSector = value; }
        }
        private double _perfSector = 0.0;

        public double perfDiff
        {
            get { return _perfDiff; }
            set { _perfDiff = value; }
        }
        private double _perfDiff = 0.0;

        /// <summary>
        /// This is read-only and is formatted from _perfDiff by percentToString each time it is
        /// read. The class raises no change notification, so a binding made earlier won't refresh
        /// if perfDiff changes.
        /// </summary>
        public string perfDiffString
        {
            get { return @global.percentToString(_perfDiff); }
        }

        public string assetID
        {
            get { return _assetID; }
            set { _assetID = value; }
        }
        private string _assetID = "";
    } //End Class

    public class performanceEquityOverSectorModelView : Telerik.Windows.Controls.ViewModelBase
    {
        /// <summary>
        /// There is only a getter, so the collection instance never changes. Fill or clear it in
        /// place for the view to update.
        /// </summary>
        public ObservableCollection<performanceEquityOverSectorClass> ColPerformanceEquityOverSector
        {
            get { return _colPerformanceEquityOverSector; }
        }
        ObservableCollection<performanceEquityOverSectorClass> _colPerformanceEquityOverSector = new ObservableCollection<performanceEquityOverSectorClass>();
    }
} // End Namespace
