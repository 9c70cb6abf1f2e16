/*
 * Supports a security picker. Each row carries an ID, a symbol-or-CUSIP text and a name, and the
 * view model keeps the complete list and a filter string. ColSecurity builds a new filtered
 * collection on every read, matching the filter without regard to case against symbol and name.
 * Setting strFilter raises a change for ColSecurity so bound controls read it again.
 * ColSecurityComplete is a plain List that raises no events, so after changing it a caller must
 * call notifyChangesToCollection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Caldelix
{
    //---------- class to manage gridview rows -------\\
    public class HoldingUserSelectSecurityClass
    {
        private string _ID = "";
        private string _symbolCusip = "";
        private string _name = "";
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        public string symbolCusip
        {
            get
            {
                return _symbolCusip;
            }
            set
            {
                _symbolCusip = value;
            }
        }
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// Joins symbol and name with a colon, so XYZ and Sample Fund give XYZ:Sample Fund.
        /// </summary>
        public string strDisplay
        {
            get
            {
                // this is used in the search box as a namespace control template
                return (_symbolCusip + ":" + _name);
            }
        }
    }

    //---------- model view class for the gridview --------\\

    public class HoldingUserSelectSecurityModelView : ViewModelBase
    {
        /// <summary>
        /// Edits to this list are not seen by bound controls until notifyChangesToCollection or a
        /// filter change raises the ColSecurity notification.
        /// </summary>
        public List<HoldingUserSelectSecurityClass> ColSecurityComplete = new List<HoldingUserSelectSecurityClass>();

        public ObservableCollection<HoldingUserSelectSecurityClass> ColSecurity
        {
            get
            {
                // we want an uppercase filter
                var filter = _strFilter.ToUpper();

                // return the matching results
                return new ObservableCollection<HoldingUserSelectSecurityClass>(ColSecurityComplete.Where(sec => sec.symbolCusip.ToUpper().Contains(filter) || sec.name.ToUpper().Contains(filter)).ToList());
            }
        }

        private string _strFilter = "";
        public string strFilter
        {
            get
            {
                return _strFilter;
            }
            // Null must not be assigned here, because the next ColSecurity read calls ToUpper on
            // this value.
            set
            {
                _strFilter = value;
                // notifies that ColSecurity was changed for its listeners
                OnPropertyChanged("ColSecurity");
            }
        }

        public void notifyChangesToCollection()
        {
            OnPropertyChanged("ColSecurity");
        }
    }
}
