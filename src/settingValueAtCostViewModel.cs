/*
 * Exposes one get-only ObservableCollection of settingPostionValuedAtCostClass rows on Telerik's
 * ViewModelBase; the instance never changes, so a bound grid follows its additions and removals.
 */
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Caldelix {
    class settingValueAtCostViewModel : ViewModelBase {
        public ObservableCollection<settingPostionValuedAtCostClass> ColPositionValuedAtCost
        {
            get
            {
                return _colPositionValuedAtCost;
            }
        }
        private ObservableCollection<settingPostionValuedAtCostClass> _colPositionValuedAtCost = new ObservableCollection<settingPostionValuedAtCostClass>();
    }
}
