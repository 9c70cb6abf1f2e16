/*
 * Defines one row of a position-activity grid and a view model holding those rows. Each row stores
 * a trade date and trade type as text, and units, price and cash as doubles. The units and cash
 * getters round on every read, to four and two decimals, while the fields keep full precision. The
 * row class raises no change notifications. Only the collection itself tells bound controls about
 * rows being added or removed.
 */
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Caldelix
{
    //---------- class to manage gridview rows -------\\
    public class HoldingByPositionActivityClass
    {
        private string _tradeDate = "";
        private string _tradeType = "";
        private double _units = 0;
        private double _price = 0;
        private double _cash = 0;

        public string tradeDate
        {
            get
            {
                return _tradeDate;
            }

            set
            {
                _tradeDate = value;
            }
        }

        public string tradeType
        {
            get
            {
                return _tradeType;
            }

            set
            {
                _tradeType = value;
            }
        }

        public double units
        {
            get
            {
                // The rounding happens on each read. For example, 2.123456 stored reads back as
                // 2.1235, and a cash value of 10.005 is rounded again on every access.
                return Math.Round(_units, 4);
            }

            set
            {
                _units = value;
            }
        }

        public double price
        {
            get
            {
                return _price;
            }

            set
            {
                _price = value;
            }
        }

        public double cash
        {
            get
            {
                return Math.Round(_cash, 2);
            }

            set
            {
                _cash = value;
            }
        }
    }


    //---------- model view class for the gridview --------\\

    public class HoldingByPositionActivityModelView : ViewModelBase
    {
        /// <summary>
        /// This collection is created with the view model and exposed only through a getter, so
        /// callers fill or clear this one instance in place.
        /// </summary>
        private ObservableCollection<HoldingByPositionActivityClass> _colPositionActivity = new ObservableCollection<HoldingByPositionActivityClass>();
        public ObservableCollection<HoldingByPositionActivityClass> ColPositionActivity
        {
            get
            {
                return _colPositionActivity;
            }
        }
    }
}
