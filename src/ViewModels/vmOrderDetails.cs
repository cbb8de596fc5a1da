/*
 * Shared order state: the current order, all its details, and a one-item list that mirrors the
 * chosen detail so a view can bind to it as a collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    internal class vmOrderDetails
    {
        #region Properties

        public static Order oOrder = new Order();

        public static ObservableCollection<OrderDetail> obcOrderDetails = new ObservableCollection<OrderDetail>();

        public static ObservableCollection<OrderDetail> obcSelectedOrderDetails = new ObservableCollection<OrderDetail>();

        private static OrderDetail _SelectOrderDetails;
        public static OrderDetail SelectOrderDetails
        {
            get { return _SelectOrderDetails; }
            set {
                _SelectOrderDetails = value;
                // Every set rebuilds obcSelectedOrderDetails, even when the value is unchanged;
                // setting null leaves a list holding one null entry.
                fnSetSelectOrderDetails(_SelectOrderDetails);
            }
        }

        #endregion

        /// <summary>
        /// Clears and then adds, so after a normal run the list holds just the given detail; any
        /// exception is dropped without a message.
        /// </summary>
        public static void fnSetSelectOrderDetails(OrderDetail oOrderDetail)
        {
            try
            {
                vmOrderDetails.obcSelectedOrderDetails.Clear();
                vmOrderDetails.obcSelectedOrderDetails.Add(oOrderDetail);
            }
            catch (Exception)
            {
            }
        }

    }

}
