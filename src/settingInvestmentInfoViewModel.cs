/*
 * Exposes one get-only ObservableCollection of investment rows on Telerik's ViewModelBase; the
 * collection itself notifies bound controls of additions and removals.
 */
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Caldelix {
    class settingInvestmentInfoViewModel : ViewModelBase {
        public ObservableCollection<investmentInfoSettingClass> ColInvestmentInfo
        {
            get
            {
                return _ColInvestmentInfo;
            }
        }
        private ObservableCollection<investmentInfoSettingClass> _ColInvestmentInfo = new ObservableCollection<investmentInfoSettingClass>();
    }
}
