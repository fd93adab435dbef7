/*
 * Builds empty in-memory DataTable schemas for three kinds of product data keyed by a Bazyl code:
 * purchases, stock levels on a date, and sales with a fiscal flag. Each method returns a fresh
 * table with no rows, so the caller fills it and owns it; no state is shared between calls. The
 * string columns get a 32-character MaxLength, so a longer value throws ArgumentException when it
 * is assigned to a row, not when the table is built.
 */
using Valsabex.Common;
using Valsabex.Utils.Data.Extensions;
using System;
using System.Data;

namespace RaportNet
{
    public partial class AptekaBase
    {
        protected DataTable CreateTablePurchaseGIFT_RB()
        {
            var _ret = new DataTable("PurchaseGIFT_RB")
            {
                Columns =
                    {
                        {"Data_Zak", typeof(DateTime)},
                        {"Id_Zak", typeof(string)},
                        {"Bazyl", typeof(string)},
                        {"Ilosc", typeof(decimal)},
                        {"Wartosc_Zak", typeof(decimal)},
                        {"Typ_Zak", typeof(string)}
                    }
            };
            // Only string columns carry a limit; the DateTime, decimal and bool columns keep
            // DataColumnCollection.Add defaults and accept DBNull.
            _ret.Columns["Typ_Zak"].MaxLength = 32;
            _ret.Columns["Id_Zak"].MaxLength = 32;
            _ret.Columns["Bazyl"].MaxLength = 32;
            return _ret;
        }

        /// <summary>
        /// Unlike the purchase and sale builders this one is public static, so it can be called
        /// without an AptekaBase instance.
        /// </summary>
        public static DataTable CreateTableStoreItemGIFT_RB()
        {
            var _ret = new DataTable("StoreItemGIFT_RB")
            {
                Columns =
                    {
                        {"Bazyl", typeof(string)},
                        {"Data_stanu", typeof(DateTime)},
                        {"Ilosc", typeof(decimal)}
                    }
            };
            _ret.Columns["Bazyl"].MaxLength = 32;

            return _ret;
        }

        protected DataTable CreateTableSaleGIFT_RB()
        {
            var _ret = new DataTable("SaleGIFT_RB")
            {
                Columns =
                    {
                        {"Data_Sprz", typeof(DateTime)},
                        {"Bazyl", typeof(string)},
                        {"Fiskal", typeof(bool)},
                        {"Ilosc", typeof(decimal)},
                        {"Wartosc_Sprz", typeof(decimal)},
                        {"Typ_Sprz", typeof(string)}
                    }
            };
            _ret.Columns["Bazyl"].MaxLength = 32;
            _ret.Columns["Typ_Sprz"].MaxLength = 32;

            return _ret;
        }
    }
}
