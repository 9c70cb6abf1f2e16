namespace Caldelix {
    /// <summary>
    /// Grid row used for both saved cost overrides and missing-cost positions; missing-cost rows
    /// fill only the date, account, symbol and name, and the rest stay "".
    /// Every field is held as a string and starts as empty text rather than null, so a row that
    /// never gets a value still binds and compares as "". Amounts and dates are not parsed here;
    /// callers convert them.
    /// </summary>
    public class costValueSettingClass {
        private string _id = "";
        private string _dateCost = "";
        private string _accountName = "";
        private string _symbolCusip = "";
        private string _assetName = "";
        private string _costAmount = "";
        private string _accountID = "";
        private string _assetID = "";
        /// <summary>
        /// dateDB holds the date in the form the database uses, while dateCost is the text shown;
        /// the delete call passes dateDB.
        /// </summary>
        private string _dateDB = "";
        public string id {
            get {
                return (_id); 
            } 
            set { 
                _id = value; 
            }
        }

        public string dateCost {
            get { 
                return (_dateCost); 
            } 
            set {
                _dateCost = value;
            }
        }

        public string accountName {
            get {
                return (_accountName);
            }
            set {
                _accountName = value;
            }
        }
        public string accountID {
            get {
                return (_accountID);
            }
            set {
                _accountID = value;
            }
        }

        public string symbolCusip {
            get {
                return (_symbolCusip);
            }
            set {
                _symbolCusip = value;
            }
        }

        public string assetName {
            get {
                return (_assetName);
            }
            set {
                _assetName = value;
            }
        }

        public string costAmount {
            get {
                return (_costAmount);
            }
            set {
                _costAmount = value;
            }
        }
        public string assetID {
            get {
                return (_assetID);
            }
            set {
                _assetID = value;
            }
        }
        public string dateDB {
            get {
                return (_dateDB);
            }
            set {
                _dateDB = value;
            }
        }
    }
}
