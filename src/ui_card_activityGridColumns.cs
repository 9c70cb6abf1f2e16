/*
 * Row model and view model for an activity grid. activityGridColumnClass stores transaction values
 * as they are set and adds read-only properties that format them for display or derive a category.
 * activityGridDetailModelView exposes the rows as an observable collection.
 */
using System;
using System.Data.SQLite;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Caldelix
{
    public class activityGridColumnClass
    {
        #region private_properties
        string _assetName = "";
        double _quantity = 0;
        double _cash = 0;
        string _transactionType = "";
        string _positionEffect = "";
        string _account = "";
        double _pctPortfolio = 0;
        double _pctAccount = 0;
        string _settlementDate = "";
        string _transactionDescription = "";
        long _anaIsTrade = 0;
        long _anaEntirePortfolio = 0;
        double _price = 0;
        string _assetID = "";
        #endregion
        #region public_properties
        public string assetName { get => _assetName; set => _assetName = value;}
        /// <summary>
        /// Stored unrounded; reads round quantity to 4 decimals and cash to 2.
        /// </summary>
        public double quantity { get => Math.Round(_quantity, 4); set => _quantity = value;}
        public double cash { get => Math.Round(_cash,2); set => _cash = value;}
        public string transactionType { get => _transactionType; set => _transactionType = value;}
        public string positionEffect { get => _positionEffect; set => _positionEffect = value;}
        /// <summary>
        /// Appends "(portfolio)" on a new line when anaEntirePortfolio is 1.
        /// </summary>
        public string positionEffectString { 
            get => (_anaEntirePortfolio ==1) ? _positionEffect + "\n(portfolio)" : _positionEffect; 
        }
        public string account { get => _account; set => _account = value;}
        public double pctPortfolio { get => _pctPortfolio; set => _pctPortfolio = value;}
        /// <summary>
        /// Both percentage strings are empty at zero. The account text opens a parenthesis and the
        /// portfolio text closes one; for example, 2.5 gives "(acct:2.5%" and "port:2.5%)".
        /// </summary>
        public string pctPortfolioString { 
            get => (_pctPortfolio != 0) ?
                   $"port:{_pctPortfolio}%)" : ""; 
        }
        public double pctAccount { get => _pctAccount; set => _pctAccount = value;}
        public string pctAccountString { 
            get => (_pctAccount != 0) ?
                  $"(acct:{_pctAccount}%" : "";
        }
        public string settlementDate { 
            get => _settlementDate; 
            set => _settlementDate = value;
        }
        public string settlementDatePresentation { 
            // Converts the stored database date text with global.dbDateToPresentation.
            get => global.dbDateToPresentation(_settlementDate); 
        }
        public string transactionDescription { get => _transactionDescription; set => _transactionDescription = value; }
        public long anaIsTrade { get => _anaIsTrade; set => _anaIsTrade = value; }
        /// <summary>
        /// Only 1 reads as Trade; any other value reads as Non-Trade.
        /// </summary>
        public string strIsTrade { 
            get => (_anaIsTrade == 1) ? "Trade":"Non-Trade"; 
        }
        public long anaEntirePortfolio { get => _anaEntirePortfolio; set => _anaEntirePortfolio = value; }
        public double price { get => _price; set => _price = value; }
        public string assetID { get => _assetID; set => _assetID = value; }
        /// <summary>
        /// Combines flags with bitwise or, so one row can fall into several categories. Matching is
        /// by case-sensitive substring: "Dividend Reinvestment" on a trade row gives
        /// DividendOrInterest plus Trade, while no match on a non-trade row gives None.
        /// </summary>
        public databaseInvestment.TransactionCategory transactionCategory
        {
            get
            {
                databaseInvestment.TransactionCategory category = databaseInvestment.TransactionCategory.None;
                if (_transactionType.Contains("Dividend") || _transactionType.Contains("Interest"))
                    category |= databaseInvestment.TransactionCategory.DividendOrInterest;
                if (_transactionType.Contains("Contribution") || _transactionType.Contains("Withdrawal") || _transactionType.Contains("Fee"))
                    category |= databaseInvestment.TransactionCategory.DepWitFee;
                if (_anaIsTrade == 1)
                    category |= databaseInvestment.TransactionCategory.Trade;
                return category;
            }
        }
        #endregion

    }

    /// <summary>
    /// Exposes one collection, created with the view model and never replaced; adding or removing
    /// rows raises change notifications for a bound grid.
    /// </summary>
    public class activityGridDetailModelView:ViewModelBase
    {
        private ObservableCollection<activityGridColumnClass> _colActivityDetail = new ObservableCollection<activityGridColumnClass>();
        public ObservableCollection<activityGridColumnClass> ColActivityDetail 
        { 
            get
            {
                return _colActivityDetail;
            }
        }
    }
}
