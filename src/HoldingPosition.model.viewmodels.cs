/*
 * Defines one row of a holding-position grid and a view model holding those rows. Most properties
 * store a raw value as given. Several read-only String properties pass the same field through the
 * global amount or percent formatters, so a grid can bind either the number or its text. Quantity
 * and price round to four decimals on read. positionDate converts on read.
 * diffPriceWithBasisPointsAsInteger derives a clamped whole number from diffPrice. None of these
 * properties raise change notifications.
 */
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Caldelix
{
    //---------- class to manage gridview rows -------\\
    public class HoldingPositionClass
    {
        private string _symbol = "";
        private string _assetName = "";
        private double _quantity = 0;
        private double _price = 0;
        private double _value = 0;
        private double _diffAmount = 0;
        private double _diffPercent = 0;
        private string _assetClass = "";
        private string _assetTypeName = "";
        private double _unrealized = 0;
        private double _pctCategory = 0;
        private double _pctPortfolio = 0;
        private double _diffPrice = 0;
        private double _interest = 0;
        private string _positionDate = "";
        private long _assetID = 0;
        private double _pl = 0;
        private double _perfBase = 0;
        private double _perfPct = 0;
        private double _cashFlow = 0;

        public string symbol
        {
            get
            {
                return _symbol;
            }
            set
            {
                _symbol = value;
            }
        }

        public string assetName
        {
            get
            {
                return _assetName;
            }
            set
            {
                _assetName = value;
            }
        }

        public double quantity
        {
            get
            {
                // Only the read is rounded, so 1.0000001 is kept in the field but reads back as 1.
                return Math.Round(_quantity, 4);    // caused a bug when showing as quantity. Example - 1.0000001 showing incorrectly. Need to round.
            }
            set
            {
                _quantity = value;
            }
        }

        public double price
        {
            get
            {
                // A price set to 100.00999 reads as 100.01, but the unrounded number stays in the
                // field until the setter replaces it.
                return Math.Round(_price, 4);       // caused a bug when editing. Example - 100.00999 showing in fieldbox.
            }
            set
            {
                _price = value;
            }
        }

        /// <summary>
        /// Inside this setter the name value is the implicit setter parameter, not this property,
        /// so _value = value stores the incoming number.
        /// </summary>
        public double value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public double diffAmount
        {
            get
            {
                return _diffAmount;
            }
            set
            {
                _diffAmount = value;
            }
        }

        /// <summary>
        /// This property has no setter and no field of its own. It formats _diffAmount afresh on
        /// each read, so it follows any change to diffAmount.
        /// </summary>
        public string diffAmountString
        {
            get
            {
                return global.amountToString(_diffAmount);
            }
        }

        public double diffPercent
        {
            get
            {
                return _diffPercent;
            }
            set
            {
                _diffPercent = value;
            }
        }

        /// <summary>
        /// Like the other String properties here, this formats on every read. Setting diffPercent
        /// is the only way to change what it shows.
        /// </summary>
        public string diffPercentString
        {
            get
            {
                return global.percentToString(_diffPercent);
            }
        }

        public string assetClass
        {
            get
            {
                return _assetClass;
            }
            set
            {
                _assetClass = value;
            }
        }

        public string assetTypeName
        {
            get
            {
                return _assetTypeName;
            }
            set
            {
                _assetTypeName = value;
            }
        }

        public double unrealized
        {
            get
            {
                return _unrealized;
            }
            set
            {
                _unrealized = value;
            }
        }

        /// <summary>
        /// This is the text form of unrealized. The number property stays available for sorting or
        /// arithmetic, while this one is for display.
        /// </summary>
        public string unrealizedString
        {
            get
            {
                return global.amountToString(_unrealized);
            }
        }

        public double pctCategory
        {
            get
            {
                return _pctCategory;
            }
            set
            {
                _pctCategory = value;
            }
        }

        public string pctCategoryString
        {
            get
            {
                return global.percentToString(_pctCategory);
            }
        }

        public double pctPortfolio
        {
            get
            {
                return _pctPortfolio;
            }
            set
            {
                _pctPortfolio = value;
            }
        }

        public string pctPortfolioString
        {
            get
            {
                return global.percentToString(_pctPortfolio);
            }
        }

        public double diffPrice
        {
            get
            {
                return _diffPrice;
            }
            set
            {
                _diffPrice = value;
            }
        }

        /// <summary>
        /// Scales diffPrice by 100, rounds it to a whole number and clamps the result to the range
        /// -500 to 500. For example, 1.237 gives 123.7, which rounds to 124; 7.2 gives 720 and is
        /// clamped to 500. Math.Round uses banker's rounding by default, so 0.125 gives 12.5, which
        /// rounds to 12. The result stays a double.
        /// </summary>
        public double diffPriceWithBasisPointsAsInteger
        {
            get
            {
                //we need a rounded whole number
                double theResult = Math.Round(_diffPrice * 100, 0);

                //we want a maximum range for this value
                if (theResult < -500)
                    return -500;
                if (theResult > 500)
                    return 500;

                //return our primary value
                return theResult;
            }
        }

        /// <summary>
        /// This formats the raw diffPrice with the percent formatter, without the factor of 100 or
        /// the clamp used by the integer form above.
        /// </summary>
        public string diffPriceString
        {
            get
            {
                return global.percentToString(_diffPrice);
            }
        }

        public double interest
        {
            get
            {
                return _interest;
            }
            set
            {
                _interest = value;
            }
        }

        /// <summary>
        /// Reading and writing are not symmetric. The setter stores the string as given, and the
        /// getter returns it passed through global.dbDateToPresentation. Assigning a value read
        /// from here therefore stores the converted form, not the stored one.
        /// </summary>
        public string positionDate
        {
            get
            {
                return global.dbDateToPresentation(_positionDate);
            }
            set
            {
                _positionDate = value;
            }
        }

        /// <summary>
        /// assetID is a long, unlike the string ID used by the security picker rows.
        /// </summary>
        public long assetID
        {
            get
            {
                return _assetID;
            }
            set
            {
                _assetID = value;
            }
        }

        public double pl
        {
            get
            {
                return _pl;
            }
            set
            {
                _pl = value;
            }
        }

        public double perfBase
        {
            get
            {
                return _perfBase;
            }
            set
            {
                _perfBase = value;
            }
        }

         public double perfPct
        {
            get
            {
                return _perfPct;
            }
            set
            {
                _perfPct = value;
            }
        }

        public string perfPctString
        {
            get
            {
                return global.percentToString(_perfPct);
            }
        }

        public double cashFlow
        {
            get
            {
                return _cashFlow;
            }
            set
            {
                _cashFlow = value;
            }
        }
    }

    //---------- model view class for the gridview --------\\

    public class HoldingPositionModelView : ViewModelBase
    {
        /// <summary>
        /// Bound grids hold this one instance, because it is exposed only through a getter. Adding
        /// or clearing rows on it raises the ObservableCollection change events those grids listen
        /// to.
        /// </summary>
        private ObservableCollection<HoldingPositionClass> _colPosition = new ObservableCollection<HoldingPositionClass>();
        public ObservableCollection<HoldingPositionClass> ColPosition
        {
            get
            {
                return _colPosition;
            }
        }
    }
}
