/*
 * Wraps one get-only ObservableCollection of cost rows; each instance owns its collection, so two
 * grids never share rows.
 */
using System.Collections.ObjectModel;

namespace Caldelix {
    public class settingCostEntryViewModel {
        public ObservableCollection<costValueSettingClass> ColCostEntry
        {
            get
            {
                return _ColCostEntry;
            }
        }
        private ObservableCollection<costValueSettingClass> _ColCostEntry = new ObservableCollection<costValueSettingClass>();
    }
}
