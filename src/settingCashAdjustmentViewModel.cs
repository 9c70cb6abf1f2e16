/*
 * Holds one ObservableCollection of cash adjustment rows behind a get-only property, so bound
 * grids see rows cleared and added in place.
 */
using System.Collections.ObjectModel;

namespace Caldelix {
    class settingCashAdjustmentViewModel {
        public ObservableCollection<cashAdjustmentSettingClass> ColCashAdjustment
        {
            get
            {
                return _ColCashAdjustment;
            }
        }
        private ObservableCollection<cashAdjustmentSettingClass> _ColCashAdjustment = new ObservableCollection<cashAdjustmentSettingClass>();
    }
}
