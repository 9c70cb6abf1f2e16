namespace Caldelix
{
    /// <summary>
    /// Every field is held as a string and starts as empty text rather than null, so a row that
    /// never gets a value still binds and compares as "". Amounts and dates are not parsed here;
    /// callers convert them.
    /// </summary>
    public class costValueSettingClass
    {
        private string _id = "";
        public string id
        {
            get => _id;
            set => _id = value;
        }

        private string _dateCost = "";
        public string dateCost
        {
            get => _dateCost;
            set => _dateCost = value;
        }

        private string _accountName = "";
        public string accountName
        {
            get => _accountName;
            set => _accountName = value;
        }

        private string _symbolCusip = "";
        public string symbolCusip
        {
            get => _symbolCusip;
            set => _symbolCusip = value;
        }

        private string _assetName = "";
        public string assetName
        {
            get => _assetName;
            set => _assetName = value;
        }

        private string _costAmount = "";
        public string costAmount
        {
            get => _costAmount;
            set => _costAmount = value;
        }

        private string _accountID = "";
        public string accountID
        {
            get => _accountID;
            set => _accountID = value;
        }

        private string _assetID = "";
        public string assetID
        {
            get => _assetID;
            set => _assetID = value;
        }
        /// <summary>
        /// Kept apart from dateCost so a date in the database's own text form can sit beside the
        /// one shown.
        /// </summary>
        private string _dateDB = "";
        public string dateDB
        {
            get => _dateDB;
            set => _dateDB = value;
        }
    }
}
