/*
 * Builds each report table layout of AptekaBase through a small subclass and checks its name,
 * column count, required columns, length limits and last column. Some builders add the table to
 * the caller's DataSet, which rejects a second table with the same name. Further tests add rows to
 * check keys, defaults and required columns, and run the step that marks columns of one layout as
 * required afterwards.
 */
using System;
using System.Data;
using System.Linq;
using RaportNet;
using Xunit;

namespace Valsabex.Tests.SqlService
{
    public class SqlServiceAptekaBaseTests
    {
        /// <summary>
        /// A report class as a caller writes one: the layouts are protected members of its base.
        /// </summary>
        private class SqlServiceApteka : AptekaBase
        {
            /// <summary>
            /// Maps a layout name to the matching protected builder; an unknown name throws
            /// ArgumentException.
            /// </summary>
            public DataTable Build(string pName, DataSet pDs)
            {
                switch (pName)
                {
                    case "IMS_ASO": return ImsCreateTableAso(pDs);
                    case "IMS_HUR": return ImsCreateTableHur(pDs);
                    case "IMS_PRZ": return ImsCreateTablePrz(pDs);
                    case "IMS_ROZ": return ImsCreateTableRoz(pDs);
                    case "IMS_ROZ_ANONYMOUS": return ImsCreateTableRozAnonymous(pDs);
                    case "IMS_STA": return ImsCreateTableSta(pDs);
                    case "StoreItemHerbapol": return CreateTableStoreItemHerbapol();
                    case "PurchaseHerbapol": return CreateTablePurchaseHerbapol();
                    case "SaleHerbapol": return CreateTableSaleHerbapol();
                    case "StoreItemGIFT_RB": return CreateTableStoreItemGIFT_RB();
                    case "PurchaseGIFT_RB": return CreateTablePurchaseGIFT_RB();
                    case "SaleGIFT_RB": return CreateTableSaleGIFT_RB();
                    case "SaleAdamed": return CreateTableSaleAdamed();
                    case "Supplier": return CreateTableSupplier();
                    case "RNOrderItem": return CreateOrderItemTable();
                    case "RNOrder": return CreateOrderTable();
                    case "PurchaseDeleted": return CreateTablePurchaseDeleted();
                    case "Sale": return CreateTableSale();
                    case "SaleReport": return CreateTableSaleReport();
                    case "ReportItem": return CreateProducerReportDs(pDs);
                    case "SaleNeuca": return CreateTableSaleNeuca();
                    default: throw new ArgumentException(pName);
                }
            }

            /// <summary>
            /// Runs the step that marks columns as required on a table the caller already has.
            /// </summary>
            public void Require(DataTable pTable) => AddNotNullColumnsForSaleNeuca(pTable);
        }

        /// <summary>
        /// xUnit creates a new test instance for each case, so every case gets its own builder.
        /// </summary>
        private readonly SqlServiceApteka m_Apteka = new SqlServiceApteka();

        /// <summary>
        /// Lists the columns that reject nulls, in column order and joined by commas; an empty
        /// string means none.
        /// </summary>
        private static string Required(DataTable pTable) => string.Join(",", pTable.Columns.Cast<DataColumn>().Where(x => !x.AllowDBNull).Select(x => x.ColumnName));

        /// <summary>
        /// Only columns with a positive MaxLength are listed, because DataColumn uses -1 for no
        /// limit; each is shown as Name(length).
        /// </summary>
        private static string Limits(DataTable pTable) => string.Join(",", pTable.Columns.Cast<DataColumn>().Where(x => x.MaxLength > 0).Select(x => x.ColumnName + "(" + x.MaxLength + ")"));

        /// <summary>
        /// The last argument is the last column's name, followed by ":" and the type name only when
        /// the type is checked, for example "Term_Zap:Int32".
        /// </summary>
        [Theory]
        [InlineData("IMS_ASO", 9, "Lek", "", "EAN")]
        [InlineData("IMS_HUR", 9, "Kod_Hurt", "", "Term_Zap:Int32")]
        [InlineData("IMS_PRZ", 10, "ExtKey,Lek", "", "Kod_Pod")]
        [InlineData("IMS_ROZ", 32, "ExtKey,Lek", "", "Dat_Wazn:DateTime")]
        [InlineData("IMS_ROZ_ANONYMOUS", 4, "IDT,DATASP", "", "DATASP:DateTime")]
        [InlineData("IMS_STA", 9, "Lek", "", "Kod_Pod")]
        [InlineData("StoreItemHerbapol", 4, "", "Bazyl(32)", "Wartosc_Stan:Decimal")]
        [InlineData("PurchaseHerbapol", 6, "", "Id_Zak(32),Bazyl(32),Typ_Zak(32)", "Typ_Zak")]
        [InlineData("SaleHerbapol", 6, "", "Bazyl(32),Typ_Sprz(32)", "Typ_Sprz")]
        [InlineData("StoreItemGIFT_RB", 3, "", "Bazyl(32)", "Ilosc:Decimal")]
        [InlineData("PurchaseGIFT_RB", 6, "", "Id_Zak(32),Bazyl(32),Typ_Zak(32)", "Typ_Zak")]
        [InlineData("SaleGIFT_RB", 6, "", "Bazyl(32),Typ_Sprz(32)", "Typ_Sprz")]
        [InlineData("SaleAdamed", 8, "", "ExtKey(32),ExtKeyItem(32),ExtKeyPurchase(64)", "Receiver")]
        [InlineData("Supplier", 10, "", "ExtKey(15),FullName(256),City(64),Concession(64),NIP(32),Street(255),ZipCode(7),UrhfNumber(20),ZsmoplType(5)", "ZsmoplType")]
        [InlineData("RNOrderItem", 10, "OrderExtKey,ExtKey,ExtKeyItem,ItemIndex,ItemName,Quantity,IsCu", "OrderExtKey(32),ExtKey(32),ExtKeyItem(32),ItemIndex(32),ItemName(128),NumberKsBloz(32),NumberBazyl(32),Note(100)", "Note")]
        [InlineData("Sale", 22, "", "ExtKey(32),ExtKeyItem(32),ExtKeyPurchase(64),DocTypeKey(8),ExtKeyDoctor(20),Operator(50),ExtKeyTransaction(24),ExtKeyC(30),EmployeeId(16),ZsmoplBuyerType(5)", "TotalAmountPaidByPatient:Decimal")]
        [InlineData("SaleReport", 7, "ExtKey,ItemName,Quantity", "SellerName(100),ExtKey(32),ItemName(128)", "PurchaseValueNet:Decimal")]
        [InlineData("ReportItem", 25, "", "ExtKey(32),ExtKeyItem(32),ItemName(128),NumberEAN(32),NumberKsBloz(32),NumberBazyl(32),ExtKeyTransaction(24),Series(30),Supplier(256),CareProviderRegon(15),CareProvider(256)", "IsPrescription:Boolean")]
        public void SqlService_AptekaBase_TableLayouts(string pName, int pCount, string pRequired, string pLimits, string pLast)
        {
            // A fresh DataSet for every case; builders that do not use it leave it empty, so the
            // duplicate check below is skipped for them.
            var myDs = new DataSet();
            var myTable = m_Apteka.Build(pName, myDs);

            Assert.Equal(pName, myTable.TableName);
            Assert.Equal(pCount, myTable.Columns.Count);
            Assert.Equal(pRequired, Required(myTable));
            Assert.Equal(pLimits, Limits(myTable));
            var myLast = myTable.Columns[pCount - 1];
            Assert.Equal(pLast, myLast.ColumnName + (pLast.Contains(":") ? ":" + myLast.DataType.Name : ""));
            // The IMS and report sets add themselves to the caller's DataSet, once only.
            if (myDs.Tables.Count > 0)
            {
                Assert.Same(myTable, myDs.Tables[pName]);
                // A second build into the same DataSet fails because a table with that name
                // already exists.
                Assert.Throws<DuplicateNameException>(() => m_Apteka.Build(pName, myDs));
            }
        }

        [Fact]
        public void SqlService_AptekaBase_LayoutsEnforceKeysLimitsAndDefaults()
        {
            // These builders are given a null DataSet, since they return the table without adding
            // it anywhere.
            var myOrder = m_Apteka.Build("RNOrder", null);
            // Only the key column is supplied, so IsLacks takes its default of false; adding "K1"
            // again breaks the primary key.
            var myRow = myOrder.Rows.Add("K1");
            Assert.Equal(false, myRow["IsLacks"]);
            Assert.Throws<ConstraintException>(() => myOrder.Rows.Add("K1"));

            var myItems = m_Apteka.Build("RNOrderItem", null);
            // The second row differs only in its first column and is accepted, so the key is not
            // ExtKey alone; an exact repeat of the first row is rejected.
            myItems.Rows.Add("O1", "L1", "T", "I", "N", 1m, null, null, false, null);
            myItems.Rows.Add("O2", "L1", "T", "I", "N", 1m, null, null, false, null);
            Assert.Throws<ConstraintException>(() => myItems.Rows.Add("O1", "L1", "T", "I", "N", 1m, null, null, false, null));
            // A null in the sixth column, Quantity, which rejects nulls.
            Assert.Throws<NoNullAllowedException>(() => myItems.Rows.Add("O3", "L1", "T", "I", "N", null, null, null, false, null));

            var myDeleted = m_Apteka.Build("PurchaseDeleted", null);
            Assert.Equal(new[] { "ExtKey" }, myDeleted.PrimaryKey.Select(x => x.ColumnName));

            var myHerbapol = m_Apteka.Build("StoreItemHerbapol", null);
            // 33 characters exceed the 32-character limit of the first column.
            Assert.Throws<ArgumentException>(() => myHerbapol.Rows.Add(new string('x', 33)));

            var myIms = m_Apteka.Build("IMS_ROZ_ANONYMOUS", new DataSet());
            // Only IDT is given, and DATASP rejects nulls.
            Assert.Throws<NoNullAllowedException>(() => myIms.Rows.Add("IDT1"));
        }

        [Fact]
        public void SqlService_AptekaBase_RequiredColumnStepForSaleNeuca()
        {
            var myTable = m_Apteka.Build("SaleNeuca", null);
            // Before the extra step, none of the 35 columns is required.
            Assert.Equal("", Required(myTable));
            Assert.Equal(35, myTable.Columns.Count);

            m_Apteka.Require(myTable);
            Assert.Equal("idApteki,idSprzedazy,dataSprzedazy,godzinaSprzedazy,typPlatnosci,iloscSprzedana,nazwaTowaru,idTowaru,vatSprzedazy,"
                         + "numerFakturyZakupu,sprzedawca,zaplataBrutto,cenaSprzedazyNettoRabat,cenaZakupuNettoRabat,dataAktualizacji", Required(myTable));
            // Add(1) fills only the first column and leaves required columns null.
            Assert.Throws<NoNullAllowedException>(() => myTable.Rows.Add(1));

            // Gathered partial rows make the step fail.
            var myPartial = m_Apteka.Build("SaleNeuca", null);
            // A row with nulls added before the step makes it fail, because a column that already
            // holds nulls cannot be switched to reject them.
            myPartial.Rows.Add(1);
            Assert.ThrowsAny<DataException>(() => m_Apteka.Require(myPartial));
        }
    }
}
