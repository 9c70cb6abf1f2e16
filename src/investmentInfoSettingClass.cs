/*
 * Holds one investment's descriptive fields as strings that start empty, plus two read-only values
 * derived from them: a numeric ID and a combo display label.
 */
using System;

namespace Caldelix {
    public class investmentInfoSettingClass {
        private string _ID = "";
        private string _symbolCusip = "";
        private string _name = "";
        private string _sector = "";
        private string _assetTypeID = "";
        private string _type = "";
        private string _assetClass = "";
        private string _countryID = "";

        public string ID {
            get {
                return (_ID); 
            }
            set {
                _ID = value;
            }
        }
        /// <summary>
        /// Parses the ID on every read. With the default empty ID or any non-numeric text,
        /// Convert.ToInt64 throws FormatException, and digits beyond the long range throw
        /// OverflowException.
        /// </summary>
        public long lngID {
            get {
                return (Convert.ToInt64(_ID));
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

        public string name {
            get
            {
                return (_name);
            }
            set
            {
                _name = value;
            }
        }

        public string sector {
            get
            {
                return (_sector);
            }
            set
            {
                _sector = value;
            }
        }
        public string assetTypeID
        {
            get
            {
                return (_assetTypeID);
            }
            set
            {
                _assetTypeID = value;
            }
        }
        /// <summary>
        /// Backed by the _type field; the cost entry window fills it with the asset type
        /// description, while assetTypeID holds the ID.
        /// </summary>
        public string assetType { 
            get { 
                return (_type);
            }
            set
            {
                _type = value;
            }
        }
        public string assetClass
        {
            get
            {
                return (_assetClass);
            }
            set
            {
                _assetClass = value;
            }
        }
        public string countryID
        {
            get
            {
                return (_countryID);
            }
            set
            {
                _countryID = value;
            }
        }
        /// <summary>
        /// Symbol and name joined by a colon with no spaces, so symbol "ABC" and name "Alpha" give
        /// "ABC:Alpha"; empty fields still leave the colon.
        /// </summary>
        public string comboDisplayField
        {
            get
            {
                return (_symbolCusip + ":" + _name);
            }
        }
    }
}
