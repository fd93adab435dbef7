/*
 * Builds the IMS tables into the DataSet passed in and returns each one, so the caller can fill it
 * without a lookup by name. The tables are linked only by shared column values: Lek and Bazyl
 * across the item-level tables, and Kod_Hurt between IMS_HUR and IMS_PRZ, IMS_ROZ and IMS_STA. No
 * DataRelation or key is created, so unmatched codes are not rejected. Each method can run once
 * per DataSet, because a second call throws DuplicateNameException from Tables.Add.
 */
using System;
using Valsabex.Common;
using Valsabex.Utils.Data.Extensions;
using System.Data;

namespace RaportNet
{
    public partial class AptekaBase
    {
        /// <summary>
        /// Lek is the one column given false as ColumnAdd's flag here, as in IMS_PRZ, IMS_ROZ and
        /// IMS_STA, where it is the shared item code.
        /// </summary>
        protected DataTable ImsCreateTableAso(DataSet pDs)
        {
            var dt = new DataTable("IMS_ASO");
            dt.ColumnAdd("Lek", typeof(string), false);
            dt.ColumnAdd("Bazyl", typeof(string), true);
            dt.ColumnAdd("Nazwa", typeof(string), true);
            dt.ColumnAdd("Postac", typeof(string), true);
            dt.ColumnAdd("Opakowan", typeof(string), true);
            dt.ColumnAdd("Opak_Ap", typeof(string), true);
            dt.ColumnAdd("Opak_Pr", typeof(string), true);
            dt.ColumnAdd("Producent", typeof(string), true);
            dt.ColumnAdd("EAN", typeof(string), true);

            pDs.Tables.Add(dt);

            return dt;
        }

        /// <summary>
        /// Kod_Hurt here is the value that the Kod_Hurt columns of IMS_PRZ, IMS_ROZ and IMS_STA
        /// repeat; Term_Zap is the only int column.
        /// </summary>
        protected DataTable ImsCreateTableHur(DataSet pDs)
        {
            var dt = new DataTable("IMS_HUR");
            dt.ColumnAdd("Kod_Hurt", typeof(string), false);
            dt.ColumnAdd("Nazwa", typeof(string), true);
            dt.ColumnAdd("Kod_Pocz", typeof(string), true);
            dt.ColumnAdd("Miasto", typeof(string), true);
            dt.ColumnAdd("Ulica", typeof(string), true);
            dt.ColumnAdd("Nip", typeof(string), true);
            dt.ColumnAdd("Telefax", typeof(string), true);
            dt.ColumnAdd("Telefon", typeof(string), true);
            dt.ColumnAdd("Term_Zap", typeof(int), true);

            pDs.Tables.Add(dt);

            return dt;
        }

        /// <summary>
        /// Pairs its own ExtKey with the Lek item code and decimal prices; Data_Prz and Kod_Pod
        /// also appear in IMS_ROZ and IMS_STA.
        /// </summary>
        protected DataTable ImsCreateTablePrz(DataSet pDs)
        {
            var dt = new DataTable("IMS_PRZ");
            dt.ColumnAdd("ExtKey", typeof(string), false);
            dt.ColumnAdd("Lek", typeof(string), false);
            dt.ColumnAdd("Bazyl", typeof(string), true);
            dt.ColumnAdd("Cena_Hur", typeof(decimal), true);
            dt.ColumnAdd("CenaBr_Hur", typeof(decimal), true);
            dt.ColumnAdd("Cena_Det", typeof(decimal), true);
            dt.ColumnAdd("Ilosc", typeof(decimal), true);
            dt.ColumnAdd("Data_Prz", typeof(DateTime), true);
            dt.ColumnAdd("Kod_Hurt", typeof(string), true);
            dt.ColumnAdd("Kod_Pod", typeof(string), true);

            pDs.Tables.Add(dt);

            return dt;
        }

        /// <summary>
        /// The widest IMS table. Besides the Lek and Bazyl, price, Data_Prz and Kod_Hurt columns it
        /// shares with IMS_PRZ and IMS_STA, it keeps Godz as a string separate from the DateTime
        /// Data, and its IDT also appears as the first column of IMS_ROZ_ANONYMOUS.
        /// </summary>
        protected DataTable ImsCreateTableRoz(DataSet pDs)
        {
            var dt = new DataTable("IMS_ROZ");
            dt.ColumnAdd("ExtKey", typeof(string), false);
            dt.ColumnAdd("Lek", typeof(string), false);
            dt.ColumnAdd("Bazyl", typeof(string), true);
            dt.ColumnAdd("Wydan", typeof(string), true);
            dt.ColumnAdd("Zaordyn", typeof(string), true);
            dt.ColumnAdd("Cena_Hur", typeof(decimal), true);
            dt.ColumnAdd("CenaBr_Hur", typeof(decimal), true);
            dt.ColumnAdd("Cena_Det", typeof(decimal), true);
            dt.ColumnAdd("CenaBr_Det", typeof(decimal), true);
            dt.ColumnAdd("Ilosc", typeof(decimal), true);
            dt.ColumnAdd("Wartosc", typeof(decimal), true);
            dt.ColumnAdd("Taksa", typeof(decimal), true);
            dt.ColumnAdd("Kod_ter", typeof(string), true);
            dt.ColumnAdd("Grupa", typeof(string), true);
            dt.ColumnAdd("Rodzaj", typeof(string), true);
            dt.ColumnAdd("Typ", typeof(string), true);
            dt.ColumnAdd("Data", typeof(DateTime), true);
            dt.ColumnAdd("Godz", typeof(string), true);
            dt.ColumnAdd("Data_Prz", typeof(DateTime), true);
            dt.ColumnAdd("Kod_Hurt", typeof(string), true);
            dt.ColumnAdd("Kod_Pod", typeof(string), true);
            dt.ColumnAdd("Zod_Pod", typeof(string), true);
            dt.ColumnAdd("IDT", typeof(string), true);
            dt.ColumnAdd("Uprawnienia_Spec", typeof(string), true);
            dt.ColumnAdd("Id_Paragonu", typeof(string), true);
            dt.ColumnAdd("Typ_Dok", typeof(string), true);
            dt.ColumnAdd("Alt_Ean", typeof(string), true);
            dt.ColumnAdd("Typ_Plat", typeof(string), true);
            dt.ColumnAdd("Status_recepty", typeof(string), true);
            dt.ColumnAdd("Znacznik", typeof(string), true);
            dt.ColumnAdd("Seria", typeof(string), true);
            dt.ColumnAdd("Dat_Wazn", typeof(DateTime), true);

            pDs.Tables.Add(dt);

            return dt;
        }

        /// <summary>
        /// Shares IDT with IMS_ROZ, so its rows can be matched to IMS_ROZ rows by that value; no
        /// relation enforces the match.
        /// </summary>
        protected DataTable ImsCreateTableRozAnonymous(DataSet pDs)
        {
            var dt = new DataTable("IMS_ROZ_ANONYMOUS");
            dt.ColumnAdd("IDT", typeof(string), false);
            dt.ColumnAdd("PWZ", typeof(string), true);
            dt.ColumnAdd("PESEL", typeof(string), true);
            dt.ColumnAdd("DATASP", typeof(DateTime), false);

            pDs.Tables.Add(dt);

            return dt;
        }

        /// <summary>
        /// Same item and price columns as IMS_PRZ without ExtKey, so rows here are identified only
        /// by Lek, Bazyl and their other values.
        /// </summary>
        protected DataTable ImsCreateTableSta(DataSet pDs)
        {
            var dt = new DataTable("IMS_STA");
            dt.ColumnAdd("Lek", typeof(string), false);
            dt.ColumnAdd("Bazyl", typeof(string), true);
            dt.ColumnAdd("Cena_Hur", typeof(decimal), true);
            dt.ColumnAdd("CenaBr_Hur", typeof(decimal), true);
            dt.ColumnAdd("Cena_Det", typeof(decimal), true);
            dt.ColumnAdd("Ilosc", typeof(decimal), true);
            dt.ColumnAdd("Data_Prz", typeof(DateTime), true);
            dt.ColumnAdd("Kod_Hurt", typeof(string), true);
            dt.ColumnAdd("Kod_Pod", typeof(string), true);

            pDs.Tables.Add(dt);

            return dt;
        }

    }
}
