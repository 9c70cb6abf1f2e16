/*
 * Plain grid row for one cash adjustment. Every value, amount and date included, is kept as text
 * and starts as an empty string, so an unset field binds as blank rather than null.
 */
namespace Caldelix {
    public class cashAdjustmentSettingClass {
        /// <summary>
        /// The delete handler passes id back to the database to remove this adjustment.
        /// </summary>
        private string _id = "";
        private string _date = "";
        private string _accountName = "";
        private string _amount = "";
        public string id {
            get {
                return (_id); 
            } 
            set { 
                _id = value; 
            }
        }

        public string date {
            get { 
                return (_date); 
            } 
            set {
                _date = value;
            }
        }
        public string accountName
        {
            get
            {
                return (_accountName);
            }
            set
            {
                _accountName = value;
            }
        }
        public string amount
        {
            get
            {
                return (_amount);
            }
            set
            {
                _amount = value;
            }
        }
    }
}
