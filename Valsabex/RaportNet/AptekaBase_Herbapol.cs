/*
 * Builds the empty stock, purchase and sale tables for the Herbapol data set, laid out like the
 * GIFT_RB tables but with separate quantity columns (Ilosc_Stan, Ilosc_Zak, Ilosc_Sprz) and a
 * stock value column. Each call returns a new table with no rows. The columns come from
 * DataColumnCollection.Add(name, type), so they all accept DBNull, and only the string columns get
 * a 32-character limit.
 */
using System;
using System.Data;

namespace RaportNet
{
    public partial class AptekaBase
    {
        /// <summary>
        /// Public static, so stock tables can be built without an instance, while the purchase and
        /// sale builders below need one and are visible only to AptekaBase and derived classes.
        /// </summary>
        public static DataTable CreateTableStoreItemHerbapol() //"StoreItemHerbapol"
        {
            var _ret = new DataTable("StoreItemHerbapol")
            {
                Columns =
                    {
                        {"Bazyl", typeof (string)},
                        {"Data_Stan", typeof (DateTime)},
                        {"Ilosc_Stan", typeof (decimal)},
                        {"Wartosc_Stan", typeof (decimal)},
                    }
            };
            _ret.Columns["Bazyl"].MaxLength = 32;

            return _ret;
        }

        protected DataTable CreateTablePurchaseHerbapol() //"PurchaseHerbapol"
        {
            var _ret = new DataTable("PurchaseHerbapol")
            {
                Columns =
                    {
                        {"Data_Zak", typeof (DateTime)},
                        {"Id_Zak", typeof (string)},
                        {"Bazyl", typeof (string)},
                        {"Ilosc_Zak", typeof (decimal)},
                        {"Wartosc_Zak", typeof (decimal)},
                        {"Typ_Zak", typeof(string)},
                    }
            };
            _ret.Columns["Typ_Zak"].MaxLength = 32;
            _ret.Columns["Id_Zak"].MaxLength = 32;
            _ret.Columns["Bazyl"].MaxLength = 32;

            return _ret;
        }

        protected DataTable CreateTableSaleHerbapol() //"SaleHerbapol"
        {
            var _ret = new DataTable("SaleHerbapol")
            {
                Columns =
                    {
                        {"Data_Sprz", typeof (DateTime)},
                        {"Bazyl", typeof (string)},
                        {"Fiskal", typeof(bool)},
                        {"Ilosc_Sprz", typeof (decimal)},
                        {"Wartosc_Sprz", typeof (decimal)},
                        {"Typ_Sprz", typeof(string)},
                    }
            };
            _ret.Columns["Bazyl"].MaxLength = 32;
            _ret.Columns["Typ_Sprz"].MaxLength = 32;

            return _ret;
        }
    }
}
