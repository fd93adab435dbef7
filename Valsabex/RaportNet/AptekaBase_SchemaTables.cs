/*
 * Builds the empty DataTable schemas that AptekaBase uses for pharmacy data: store items,
 * purchases, sales and their deleted-record lists, suppliers, cash documents, orders, producer and
 * sales reports, and the Neuca and Adamed tables. AddNotNullColumnsForSaleNeuca tightens an
 * existing table; every other method creates new tables with no rows. Most return the table to the
 * caller, while CreateMalickiImportDs and CreateProducerReportDs also add their tables to the
 * DataSet passed in, so calling either twice on the same DataSet fails on the duplicate table
 * name. Column names, types and MaxLength limits are the contract the filling code must meet,
 * since an over-long string is rejected as the value is set.
 */
using Valsabex.Common;
using Valsabex.Utils.Data.Extensions;
using System;
using System.Data;

namespace RaportNet
{
    public partial class AptekaBase
    {
        /// <summary>
        /// Adamed purchase rows allow 64 characters for ExtKey and 32 for ExtKeyItem, the same
        /// split as the Purchase table, so keys taken from Purchase fit here unchanged.
        /// </summary>
        public static DataTable CreateTablePurchaseAdamed()
        {
            var dt = new DataTable("PurchaseAdamed")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ExtKeyItem", typeof(string)},
                        {"PurchaseDate", typeof(DateTime)},
                        {"Quantity", typeof(decimal)},
                        {"CurrentQuantity", typeof(decimal)},
                    }
            };

            dt.Columns["ExtKey"].MaxLength = 64;
            dt.Columns["ExtKeyItem"].MaxLength = 32;

            return dt;
        }

        /// <summary>
        /// Adamed sale rows point back to a purchase through ExtKeyPurchase, which is sized 64 to
        /// match the ExtKey of the Adamed and general purchase tables; the sale's own ExtKey is
        /// only 32.
        /// </summary>
        public static DataTable CreateTableSaleAdamed()
        {
            var dt = new DataTable("SaleAdamed")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ExtKeyItem", typeof(string)},
                        {"ExtKeyPurchase", typeof(string)},
                        {"SaleDate", typeof(DateTime)},
                        {"SaleDateTime", typeof(DateTime)},
                        {"Quantity", typeof(decimal)},
                        {"IsFiscalize", typeof(bool)},
                    }
            };

            // Receiver is appended through ColumnAdd after the initializer columns, as in
            // SaleTaksa, Sale, SaleReport, SaleStatistics, ReportItem and SaleForOrderWizard,
            // where it has the same name, type and flag.
            dt.ColumnAdd("Receiver", typeof(string), true);

            dt.Columns["ExtKey"].MaxLength = 32;
            dt.Columns["ExtKeyItem"].MaxLength = 32;
            dt.Columns["ExtKeyPurchase"].MaxLength = 64;

            return dt;
        }

        /// <summary>
        /// Master item table. The collection initializer adds every column through
        /// DataColumnCollection.Add(name, type), so all of them accept DBNull and have no length
        /// limit until the MaxLength lines below. Narcotic, Psychotrope and Precursor are byte
        /// columns, so a value outside 0 to 255 is rejected when assigned.
        /// </summary>
        public static DataTable CreateTableStoreItem()
        {
            var dt = new DataTable("StoreItem")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ItemIndex", typeof(string)},
                        {"ItemName", typeof(string)},
                        {"NumberEAN", typeof(string)},
                        {"NumberKsBloz", typeof(string)},
                        {"NumberBazyl", typeof(string)},
                        {"ProducerName", typeof(string)},
                        {"QuantityNorm", typeof(decimal)},
                        {"QuantityMin", typeof(decimal)},
                        {"IsActive", typeof(bool)},
                        {"IsCU", typeof(bool)},
                        {"InternationalName", typeof(string)},
                        {"NameNorm", typeof(string)},
                        {"Narcotic", typeof(byte)},
                        {"Psychotrope", typeof(byte)},
                        {"Precursor", typeof(byte)},
                        {"IsOTC", typeof(bool)},
                        {"IsHerb", typeof(bool)},
                        {"IsCosmetic", typeof(bool)},
                        {"IsSupplement", typeof(bool)},
                        {"PriceFixedGross", typeof(decimal)},
                        { "IsPrescription", typeof(bool)},
                    }
            };

            // Limits apply only to string columns; a value longer than its limit, for example a
            // 129-character ItemName against the 128 below, throws ArgumentException on assignment
            // rather than being truncated.
            dt.Columns["ExtKey"].MaxLength = 32;
            dt.Columns["ItemName"].MaxLength = 128;
            dt.Columns["NumberEAN"].MaxLength = 32;
            dt.Columns["NumberKsBloz"].MaxLength = 32;
            dt.Columns["NumberBazyl"].MaxLength = 32;
            dt.Columns["ProducerName"].MaxLength = 64;
            dt.Columns["InternationalName"].MaxLength = 512;
            dt.Columns["ItemIndex"].MaxLength = 32;
            dt.Columns["NameNorm"].MaxLength = 256;

            return dt;
        }

        /// <summary>
        /// Reduced item table holding only the key, name, EAN and Bazyl codes, with the same
        /// lengths as the matching StoreItem columns, so values copy across without hitting a
        /// limit.
        /// </summary>
        public static DataTable CreateTableStoreItemGPL()
        {
            var dt = new DataTable("StoreItemGPL")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ItemName", typeof(string)},
                        {"NumberEAN", typeof(string)},
                        {"NumberBazyl", typeof(string)},
                    }
            };

            dt.Columns["ExtKey"].MaxLength = 32;
            dt.Columns["ItemName"].MaxLength = 128;
            dt.Columns["NumberEAN"].MaxLength = 32;
            dt.Columns["NumberBazyl"].MaxLength = 32;

            return dt;
        }

        /// <summary>
        /// Same columns as StoreItemGPL plus IsActive, ItemIndex and a ModifiedOn timestamp;
        /// ItemIndex gets the same 32-character limit as in StoreItem, and ModifiedOn is nullable
        /// like every initializer column.
        /// </summary>
        public static DataTable CreateTableStoreItemEpruf()
        {
            var dt = new DataTable("StoreItemEpruf")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ItemName", typeof(string)},
                        {"NumberEAN", typeof(string)},
                        {"NumberBazyl", typeof(string)},
                        {"IsActive", typeof(bool)},
                        { "ItemIndex", typeof(string) },
                        { "ModifiedOn", typeof(DateTime)},
                    }
            };

            dt.Columns["ExtKey"].MaxLength = 32;
            dt.Columns["ItemName"].MaxLength = 128;
            dt.Columns["NumberEAN"].MaxLength = 32;
            dt.Columns["NumberBazyl"].MaxLength = 32;

            dt.Columns["ItemIndex"].MaxLength = 32;

            return dt;
        }

        /// <summary>
        /// Instance method, unlike the static item builders. ExtKey is limited to 15 characters,
        /// the same as ExtKeySupplier in the Purchase table, so a supplier key stored there must
        /// fit in 15.
        /// </summary>
        public DataTable CreateTableSupplier()
        {
            var dt = new DataTable("Supplier")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"FullName", typeof(string)},
                        {"City", typeof(string)},
                        {"Concession", typeof(string)},
                        {"NIP", typeof(string)},
                        {"IsActive", typeof(bool)},
                        {"Street", typeof(string)},
                        {"ZipCode", typeof(string)},
                        {"UrhfNumber", typeof(string)},
                        {"ZsmoplType", typeof(string)}
                    }
            };

            // ZipCode allows 7 characters and ZsmoplType 5; ZsmoplType shares its 5-character
            // limit with ZsmoplBuyerType in Sale.
            dt.Columns["ExtKey"].MaxLength = 15;
            dt.Columns["FullName"].MaxLength = 256;
            dt.Columns["City"].MaxLength = 64;
            dt.Columns["Concession"].MaxLength = 64;
            dt.Columns["NIP"].MaxLength = 32;
            dt.Columns["Street"].MaxLength = 255;
            dt.Columns["ZipCode"].MaxLength = 7;
            dt.Columns["UrhfNumber"].MaxLength = 20;
            dt.Columns["ZsmoplType"].MaxLength = 5;

            return dt;
        }

        protected DataTable CreateCurrentSaleGetTable()
        {
            var dtRet = new DataTable("CurrentSaleGet");
            dtRet.ColumnAdd("ItemName", typeof(string), false);
            dtRet.ColumnAdd("Quantity", typeof(decimal), false);
            dtRet.ColumnAdd("PriceNet", typeof(decimal), false);
            // Margin is the only column here given true as ColumnAdd's flag, while the name,
            // quantity and net price are given false.
            dtRet.ColumnAdd("Margin", typeof(decimal), true);

            return dtRet;
        }

        /// <summary>
        /// One row per item ExtKey with its last purchase date and price; no primary key is set
        /// here, so the table itself does not stop two rows with the same ExtKey.
        /// </summary>
        protected DataTable CreateLastPurchaseDataTable()
        {
            var dtLP = new DataTable("LastPurchaseData");
            dtLP.ColumnAdd("ExtKey", typeof(string), false);
            dtLP.ColumnAdd("LastPurchaseDate", typeof(DateTime), true);
            dtLP.ColumnAdd("LastPurchasePrice", typeof(decimal), true);
            return dtLP;
        }

        /// <summary>
        /// Builds the Malicki import layout into the caller's DataSet instead of returning it: an
        /// item table named StoreItem and a Series table whose ExtKeyItem refers to StoreItem's
        /// ExtKey. No DataRelation is created, so the link is by value only and a series row may
        /// name an item that is absent. Because the item table is named StoreItem, pDs must not
        /// already hold a StoreItem table, such as one from CreateTableStoreItem, or Tables.Add
        /// throws DuplicateNameException.
        /// </summary>
        protected void CreateMalickiImportDs(DataSet pDs)
        {
            var dt = new DataTable("StoreItem");
            dt.ColumnAdd("ExtKey", typeof(string), true);
            dt.ColumnAdd("ItemName", typeof(string), true);
            dt.ColumnAdd("Form", typeof(string), true);
            dt.ColumnAdd("Doze", typeof(string), true);
            dt.ColumnAdd("Pack", typeof(string), true);
            dt.ColumnAdd("Bazyl", typeof(string), true);
            dt.ColumnAdd("Ean", typeof(string), true);
            pDs.Tables.Add(dt);

            var dtSeries = new DataTable("Series");
            dtSeries.ColumnAdd("ExtKeyItem", typeof(string), true); //magazynowy klucz towaru (ExtKey w StoreItem)
            dtSeries.ColumnAdd("CurrentQuantity", typeof(decimal), true); // bieżąca ilość
            dtSeries.ColumnAdd("SalePriceGross", typeof(decimal), true); // brutto z VAT
            dtSeries.ColumnAdd("PriceDiscountNet", typeof(decimal), true); //cena netto po rabacie
            dtSeries.ColumnAdd("Series", typeof(string), true); //seria
            dtSeries.ColumnAdd("Validity", typeof(DateTime), true); //data ważności
            dtSeries.ColumnAdd("DocNumber", typeof(string), true); //dokument rozchodu
            dtSeries.ColumnAdd("PurchaseDate", typeof(DateTime), true);
            pDs.Tables.Add(dtSeries);
        }

        /// <summary>
        /// Order line table. PrimaryKeySet makes the pair OrderExtKey and ExtKey the key, so the
        /// same line key may repeat across orders but not within one. OrderExtKey has the same
        /// 32-character length as ExtKey in RNOrder, and a line is tied to its order only by that
        /// value.
        /// </summary>
        protected DataTable CreateOrderItemTable()
        {
            var dt = new DataTable("RNOrderItem");
            dt.ColumnAdd("OrderExtKey", typeof(string), false, 32);
            dt.ColumnAdd("ExtKey", typeof(string), false, 32);
            dt.ColumnAdd("ExtKeyItem", typeof(string), false, 32);
            dt.ColumnAdd("ItemIndex", typeof(string), false, 32);
            dt.ColumnAdd("ItemName", typeof(string), false, 128);
            dt.ColumnAdd("Quantity", typeof(decimal), false);
            dt.ColumnAdd("NumberKsBloz", typeof(string), true, 32);
            dt.ColumnAdd("NumberBazyl", typeof(string), true, 32);
            dt.ColumnAdd("IsCu", typeof(bool), false);
            dt.ColumnAdd("Note", typeof(string), true, 100);

            dt.PrimaryKeySet("OrderExtKey", "ExtKey");
            return dt;
        }

        /// <summary>
        /// Order header table keyed by ExtKey alone; its 32-character ExtKey equals the OrderExtKey
        /// limit in RNOrderItem, so every order key fits in its lines.
        /// </summary>
        protected DataTable CreateOrderTable()
        {
            var dt = new DataTable("RNOrder");
            dt.ColumnAdd("ExtKey", typeof(string), false, 32);
            dt.ColumnAdd("OrderNumber", typeof(string), true, 50);
            dt.ColumnAdd("OrderDate", typeof(DateTime), true);
            dt.ColumnAdd("LastChangeDate", typeof(DateTime), true);
            dt.ColumnAdd("SupplierName", typeof(string), true, 80);
            // IsLacks takes the default false (the third argument) for a row added without it; the
            // column stays nullable.
            dt.ColumnAddWithDefault("IsLacks", typeof(bool), false, true);

            dt.PrimaryKeySet("ExtKey");
            return dt;
        }

        /// <summary>
        /// Creates ReportItem, adds it to pDs and also returns it, so the caller can fill it
        /// without looking it up by name. A second call on the same DataSet throws
        /// DuplicateNameException from Tables.Add.
        /// </summary>
        protected DataTable CreateProducerReportDs(DataSet pDs)
        {
            var dt = new DataTable("ReportItem")
            {
                Columns =
                    {
                        {"ProducerReportId", typeof (Guid)},
                        {"ExtKey", typeof(string)},
                        {"ExtKeyItem", typeof (string)},
                        {"ExtKeyPurchase", typeof (string)},
                        {"SaleDate", typeof (DateTime)},
                        {"Quantity", typeof (decimal)},
                        {"ItemName", typeof (string)},
                        {"NumberEAN", typeof (string)},
                        {"NumberKsBloz", typeof (string)},
                        {"NumberBazyl", typeof (string)},
                        {"ExtKeyTransaction", typeof (string)},
                        {"PurchaseDate", typeof (DateTime)},
                        {"Series", typeof (string)},
                        {"Supplier", typeof (string)},
                        {"SalePrice", typeof (decimal)}
                    }
            };
            dt.ColumnAdd("CareProviderRegon", typeof(string), true);
            dt.ColumnAdd("CareProvider", typeof(string), true);
            dt.ColumnAdd("Receiver", typeof(string), true);
            dt.ColumnAdd("IsFiscal", typeof(bool), true);
            dt.ColumnAdd("QuantityOriginal", typeof (decimal), true);
            dt.ColumnAdd("Multiplier", typeof (decimal), true);
            dt.ColumnAdd("PriceDiscountOriginal", typeof (decimal), true);
            dt.ColumnAdd("PriceDiscountFinal", typeof (decimal), true);
            dt.ColumnAdd("PurchaseSalePriceOriginal", typeof (decimal), true);
            dt.ColumnAdd("IsPrescription", typeof(bool), true);

            dt.Columns["ExtKey"].MaxLength = 32;
            dt.Columns["ExtKeyItem"].MaxLength = 32;
            dt.Columns["ItemName"].MaxLength = 128;
            dt.Columns["NumberEAN"].MaxLength = 32;
            dt.Columns["NumberKsBloz"].MaxLength = 32;
            dt.Columns["NumberBazyl"].MaxLength = 32;
            // ExtKeyTransaction uses 24 characters, the same limit as in Sale and SaleTaksa, and
            // Series uses 30 as in Purchase, so values copied from those tables fit.
            dt.Columns["ExtKeyTransaction"].MaxLength = 24;
            dt.Columns["Series"].MaxLength = 30;
            dt.Columns["Supplier"].MaxLength = 256;
            // CareProvider is a name, so it gets the same limit as Supplier.
            dt.Columns["CareProviderRegon"].MaxLength = 15;
            dt.Columns["CareProvider"].MaxLength = 256;

            pDs.Tables.Add(dt);

            return dt;
        }

        /// <summary>
        /// Item rows for the order wizard. KsBloz and Bazyl are named differently from StoreItem's
        /// NumberKsBloz and NumberBazyl, so values copied from StoreItem must be mapped by name,
        /// and no column here has a length limit.
        /// </summary>
        protected DataTable CreateSaleForOrderWizardTable()
        {
            var dtT = new DataTable("SaleForOrderWizard")
            {
                Columns =
                    {
                        {"ExtKey", typeof (string)},
                        {"V_SaleQuantity", typeof (decimal)},
                        {"ItemName", typeof (string)},
                        {"ItemIndex", typeof (string)},
                        {"KsBloz", typeof (string)},
                        {"Bazyl", typeof (string)},
                        {"IsCU", typeof (bool)}
                    }
            };
            dtT.ColumnAdd("Receiver", typeof(string), true);

            return dtT;
        }

        /// <summary>
        /// Cash documents; CashType is a long rather than a string key like DocTypeKey, and no
        /// string column has a length limit.
        /// </summary>
        protected DataTable CreateTableCash()
        {
            var dt = new DataTable("Cash")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"CreateDate", typeof(DateTime)},
                        {"MaturityDate", typeof(DateTime)},
                        {"CashNumber", typeof(string)},
                        {"CustomerName", typeof(string)},
                        {"Amount", typeof(decimal)},
                        {"DocTypeKey", typeof(string)},
                        {"CashType", typeof(long)},
                        {"AmountLeft", typeof(decimal)},
                        { "ExtKeySupplier", typeof(string)},
                    }
            };
            // Amount and AmountLeft accept DBNull, so readers must check for DBNull before
            // converting them to decimal.
            dt.Columns["AmountLeft"].AllowDBNull = true;
            dt.Columns["Amount"].AllowDBNull = true;

            return dt;
        }

        /// <summary>
        /// Per-EAN summary of stock quantity and discounted net value; no key is set, so one EAN
        /// may appear in several rows.
        /// </summary>
        protected DataTable CreateTableDrugPriceSummaryData()
        {
            var dt = new DataTable("DrugPriceSummaryData");
            dt.ColumnAdd("EAN", typeof(string), false);
            dt.ColumnAdd("CurrentQuantity", typeof(decimal), false);
            dt.ColumnAdd("TotalValueDiscountNet", typeof(decimal), false);

            return dt;
        }

        /// <summary>
        /// Customer records keyed by CustomerInfoId through PrimaryKeySet, so adding a second row
        /// with an existing id is rejected by the table's key.
        /// </summary>
        protected DataTable CreateTablePOFCustomerInfo()
        {
            var dtT = new DataTable("POFCustomersInfo");
            dtT.ColumnAdd("CustomerInfoId", typeof(string), false);
            dtT.ColumnAdd("CustomerName", typeof(string), true);
            dtT.ColumnAdd("CustomerPhone", typeof(string), true);
            dtT.ColumnAdd("CardID", typeof(string), false);
            dtT.ColumnAdd("PostalCode", typeof(string), true);
            dtT.ColumnAdd("PESEL", typeof(string), true);
            dtT.PrimaryKeySet("CustomerInfoId");

            return dtT;
        }

        /// <summary>
        /// Virtual, so a derived AptekaBase can change the Purchase layout, and code that reads the
        /// table should look columns up by name rather than rely on this exact set. The limits
        /// ExtKey 64, ExtKeyItem 32, DocTypeKey 8, Series 30 and ExtKeySupplier 15 reappear in the
        /// other tables for the same keys.
        /// </summary>
        protected virtual DataTable CreateTablePurchase()
        {
            var dtRet = new DataTable("Purchase")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ExtKeyItem", typeof(string)},
                        {"PurchaseDate", typeof(DateTime)},
                        {"PriceNet", typeof(decimal)},
                        {"PriceDiscountNet", typeof(decimal)},
                        {"PriceGross", typeof(decimal)},
                        {"PriceDiscountGross", typeof(decimal)},
                        {"Quantity", typeof(decimal)},
                        {"CurrentQuantity", typeof(decimal)},
                        {"DocTypeKey", typeof(string)},
                        {"DocNumber", typeof(string)},
                        {"Series", typeof(string)},
                        {"Validity", typeof(DateTime)},
                        {"ExtKeySupplier", typeof(string)},
                        {"SalePriceGross", typeof(decimal)},
                        { "PurchaseDocExtKey", typeof(string)}
                    }
            };
            dtRet.Columns["ExtKey"].MaxLength = 64;
            dtRet.Columns["ExtKeyItem"].MaxLength = 32;
            dtRet.Columns["DocTypeKey"].MaxLength = 8;
            dtRet.Columns["Series"].MaxLength = 30;
            dtRet.Columns["ExtKeySupplier"].MaxLength = 15;

            return dtRet;
        }

        /// <summary>
        /// GPL variant of Purchase keeping only the key, item, current quantity, sale price and
        /// series, with the same limits as Purchase.
        /// </summary>
        protected DataTable CreateTablePurchaseGPL()
        {
            var dtRet = new DataTable("PurchaseGPL")
            {
                Columns =
                        {
                            {"ExtKey", typeof(string)},
                            {"ExtKeyItem", typeof(string)},
                            {"CurrentQuantity", typeof(decimal)},
                            {"SalePriceGross", typeof(decimal)},
                            {"Series", typeof(string)}
                        }
            };
            dtRet.Columns["ExtKey"].MaxLength = 64;
            dtRet.Columns["ExtKeyItem"].MaxLength = 32;
            dtRet.Columns["Series"].MaxLength = 30;

            return dtRet;
        }

        /// <summary>
        /// Records deleted purchases by ExtKey, which is limited to 64 characters like
        /// Purchase.ExtKey and is also the primary key, so one key can be listed only once.
        /// </summary>
        protected DataTable CreateTablePurchaseDeleted()
        {
            var dt = new DataTable("PurchaseDeleted");
            dt.ColumnAdd("ExtKey", typeof(string), false, 64);
            dt.ColumnAdd("DateDeleted", typeof(DateTime), false);
            dt.PrimaryKeySet("ExtKey");

            return dt;
        }

        /// <summary>
        /// Quantity and sale-price snapshot per purchase ExtKey; unlike Purchase, no length limit
        /// or key is set.
        /// </summary>
        protected DataTable CreateTablePurchaseQuantity()
        {
            var dtRet = new DataTable("PurchaseQuantity")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"CurrentQuantity", typeof(decimal)},
                        {"SalePriceGross", typeof(decimal)}
                    }
            };

            return dtRet;
        }

        /// <summary>
        /// GPL counterpart carrying only the key and current quantity.
        /// </summary>
        protected DataTable CreateTablePurchaseQuantityGPL()
        {
            var dtRet = new DataTable("PurchaseQuantityGPL")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"CurrentQuantity", typeof(decimal)}
                    }
            };

            return dtRet;
        }

        /// <summary>
        /// SaleTaksa has the same columns and limits as the first part of Sale; Sale additionally
        /// has EmployeeId, ZsmoplBuyerType and TotalAmountPaidByPatient, so code shared by both may
        /// rely only on the common columns.
        /// </summary>
        protected DataTable CreateTableSaleTaksa()
        {
            var dtRet = new DataTable("SaleTaksa")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ExtKeyItem", typeof(string)},
                        {"ExtKeyPurchase", typeof(string)},
                        {"SaleDate", typeof(DateTime)},
                        {"SaleDateTime", typeof(DateTime)},
                        {"PriceNet", typeof(decimal)},
                        {"PriceDiscountNet", typeof(decimal)},
                        {"Quantity", typeof(decimal)},
                        {"PriceGross", typeof(decimal)},
                        {"PriceDiscountGross", typeof(decimal)},
                        {"DocTypeKey", typeof(string)},
                        {"IsPrescription", typeof(bool)},
                        {"ExtKeyDoctor", typeof(string)},
                        {"Operator", typeof(string)},
                        {"IsFiscalize", typeof(bool)}
                    }
            };
            // The fifth argument is the column expression; an empty one leaves a plain column, so
            // new rows get DBNull.
            dtRet.ColumnAdd("ExtKeyTransaction", typeof(string), true, 24, "");
            dtRet.ColumnAdd("ExtKeyC", typeof(string), true, 30, "");
            dtRet.ColumnAdd("Receiver", typeof(string), true);
            // VatRate is added with plain Columns.Add, so it is an unlimited, nullable decimal
            // like the initializer columns.
            dtRet.Columns.Add("VatRate", typeof(decimal));

            dtRet.Columns["ExtKey"].MaxLength = 32;
            dtRet.Columns["ExtKeyDoctor"].MaxLength = 20;
            dtRet.Columns["Operator"].MaxLength = 50;
            dtRet.Columns["ExtKeyItem"].MaxLength = 32;
            dtRet.Columns["ExtKeyPurchase"].MaxLength = 64;
            dtRet.Columns["DocTypeKey"].MaxLength = 8;
            dtRet.Columns["ExtKeyC"].MaxLength = 30;

            return dtRet;
        }

        /// <summary>
        /// Main sale table. ExtKeyPurchase is limited to 64 to match Purchase.ExtKey and ExtKeyItem
        /// to 32 to match StoreItem.ExtKey, so a sale row can hold any purchase or item key those
        /// tables accept.
        /// </summary>
        protected DataTable CreateTableSale()
        {
            var dtRet = new DataTable("Sale")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"ExtKeyItem", typeof(string)},
                        {"ExtKeyPurchase", typeof(string)},
                        {"SaleDate", typeof(DateTime)},
                        {"SaleDateTime", typeof(DateTime)},
                        {"PriceNet", typeof(decimal)},
                        {"PriceDiscountNet", typeof(decimal)},
                        {"Quantity", typeof(decimal)},
                        {"PriceGross", typeof(decimal)},
                        {"PriceDiscountGross", typeof(decimal)},
                        {"DocTypeKey", typeof(string)},
                        {"IsPrescription", typeof(bool)},
                        {"ExtKeyDoctor", typeof(string)},
                        {"Operator", typeof(string)},
                        {"IsFiscalize", typeof(bool)}
                    }
            };
            dtRet.ColumnAdd("ExtKeyTransaction", typeof(string), true, 24, "");
            dtRet.ColumnAdd("ExtKeyC", typeof(string), true, 30, "");
            dtRet.ColumnAdd("Receiver", typeof(string), true);
            // EmployeeId is limited to 16 characters.
            dtRet.ColumnAdd("EmployeeId", typeof(string), true, 16, "");
            dtRet.Columns.Add("VatRate", typeof(decimal));
            // ZsmoplBuyerType uses the same 5-character limit as Supplier.ZsmoplType;
            // TotalAmountPaidByPatient is a plain nullable decimal.
            dtRet.ColumnAdd("ZsmoplBuyerType", typeof(string), true, 5, "");
            dtRet.Columns.Add("TotalAmountPaidByPatient", typeof(decimal));

            dtRet.Columns["ExtKey"].MaxLength = 32;
            dtRet.Columns["ExtKeyDoctor"].MaxLength = 20;
            dtRet.Columns["Operator"].MaxLength = 50;
            dtRet.Columns["ExtKeyItem"].MaxLength = 32;
            dtRet.Columns["ExtKeyPurchase"].MaxLength = 64;
            dtRet.Columns["DocTypeKey"].MaxLength = 8;
            dtRet.Columns["ExtKeyC"].MaxLength = 30;

            return dtRet;
        }

        /// <summary>
        /// Neuca sale table with Polish column names, every one created with true as ColumnAdd's
        /// flag; calling AddNotNullColumnsForSaleNeuca afterwards disallows DBNull on a subset of
        /// them. godzinaSprzedazy holds the time of day as a TimeSpan, separate from the DateTime
        /// dataSprzedazy.
        /// </summary>
        protected DataTable CreateTableSaleNeuca()
        {
            var dt = new DataTable("SaleNeuca");
            dt.ColumnAdd("idApteki", typeof(int), true);
            dt.ColumnAdd("idSprzedazy", typeof(long), true);
            dt.ColumnAdd("dataSprzedazy", typeof(DateTime), true);
            dt.ColumnAdd("godzinaSprzedazy", typeof(TimeSpan), true);
            dt.ColumnAdd("numerParagonu", typeof(string), true, 64);
            // numerStanowiska allows only 2 characters and identyfikatorFarmaceuty 6, so longer
            // values throw on assignment.
            dt.ColumnAdd("numerStanowiska", typeof(string), true, 2);
            dt.ColumnAdd("typDokumentu", typeof(string), true, 16);
            dt.ColumnAdd("typSprzedazy", typeof(string), true, 16);
            dt.ColumnAdd("typPlatnosci", typeof(string), true, 16);
            dt.ColumnAdd("iloscSprzedana", typeof(decimal), true);
            dt.ColumnAdd("bazyl", typeof(string), true, 32);
            dt.ColumnAdd("nazwaTowaru", typeof(string), true, 256);
            dt.ColumnAdd("idTowaru", typeof(int), true);
            dt.ColumnAdd("vatSprzedazy", typeof(decimal), true);
            dt.ColumnAdd("numerWniosku", typeof(string), true, 128);
            dt.ColumnAdd("kodSprzetu", typeof(string), true, 128);
            dt.ColumnAdd("odplatnosc", typeof(string), true, 16);
            dt.ColumnAdd("rodzajRecepty", typeof(string), true, 16);
            dt.ColumnAdd("uprawnieniaPacjenta", typeof(string), true, 16);
            dt.ColumnAdd("numerFakturyZakupu", typeof(string), true, 64);
            dt.ColumnAdd("nipOdbiorcy", typeof(string), true, 16);
            dt.ColumnAdd("ean", typeof(string), true, 32);
            dt.ColumnAdd("statusRekordu", typeof(string), true, 16);
            dt.ColumnAdd("pesel", typeof(string), true, 32);
            dt.ColumnAdd("sprzedawca", typeof(string), true, 128);
            dt.ColumnAdd("zaplataBrutto", typeof(decimal), true);
            dt.ColumnAdd("cenaSprzedazyNettoRabat", typeof(decimal), true);
            dt.ColumnAdd("taxaLaborum", typeof(decimal), true);
            dt.ColumnAdd("limitCenowy", typeof(decimal), true);
            dt.ColumnAdd("rabat", typeof(decimal), true);
            dt.ColumnAdd("cenaZakupuNettoRabat", typeof(decimal), true);
            dt.ColumnAdd("dataAktualizacji", typeof(DateTime), true);
            dt.ColumnAdd("idDostawcy", typeof(int), true);
            dt.ColumnAdd("idZakupu", typeof(long), true);
            dt.ColumnAdd("identyfikatorFarmaceuty", typeof(string), true, 6);
            return dt;
        }

        /// <summary>
        /// Turns off DBNull for a set of Neuca sale columns on a table from CreateTableSaleNeuca.
        /// If any existing row already has DBNull in one of these columns, setting AllowDBNull to
        /// false throws DataException, and after the call, adding a row with one of them missing
        /// throws NoNullAllowedException. If the table lacks one of these names, the string indexer
        /// returns null and the assignment throws NullReferenceException.
        /// </summary>
        protected void AddNotNullColumnsForSaleNeuca(DataTable dt)
        {
            dt.Columns["idApteki"].AllowDBNull = false;
            dt.Columns["idSprzedazy"].AllowDBNull = false;
            dt.Columns["dataSprzedazy"].AllowDBNull = false;
            dt.Columns["godzinaSprzedazy"].AllowDBNull = false;
            dt.Columns["typPlatnosci"].AllowDBNull = false;
            dt.Columns["iloscSprzedana"].AllowDBNull = false;
            dt.Columns["nazwaTowaru"].AllowDBNull = false;
            dt.Columns["idTowaru"].AllowDBNull = false;
            dt.Columns["vatSprzedazy"].AllowDBNull = false;
            dt.Columns["numerFakturyZakupu"].AllowDBNull = false;
            dt.Columns["sprzedawca"].AllowDBNull = false;
            dt.Columns["zaplataBrutto"].AllowDBNull = false;
            dt.Columns["cenaSprzedazyNettoRabat"].AllowDBNull = false;
            dt.Columns["cenaZakupuNettoRabat"].AllowDBNull = false;
            dt.Columns["dataAktualizacji"].AllowDBNull = false;
        }

        /// <summary>
        /// Neuca purchase table. idApteki, idZakupu and the two dates use ColumnAdd without the
        /// flag and length arguments, so they take that overload's defaults. nazwaTowaru is limited
        /// to 64 characters here against 256 in SaleNeuca, so a name that fits a sale row can be
        /// too long for a purchase row.
        /// </summary>
        protected DataTable CreateTablePurchaseNeuca()
        {
            var dt = new DataTable("PurchaseNeuca");
            dt.ColumnAdd("idApteki", typeof(int));
            dt.ColumnAdd("idZakupu", typeof(long));
            dt.ColumnAdd("dataPrzyjecia", typeof(DateTime));
            dt.ColumnAdd("dataWystawienia", typeof(DateTime));
            dt.ColumnAdd("nazwaDostawcy", typeof(string), false, 128);
            dt.ColumnAdd("typDokumentu", typeof(string), true, 16);
            dt.ColumnAdd("numerDokumentu", typeof(string), false, 64);
            dt.ColumnAdd("bazyl", typeof(string), true, 32);
            dt.ColumnAdd("nazwaTowaru", typeof(string), false, 64);
            dt.ColumnAdd("idTowaru", typeof(int), false);
            dt.ColumnAdd("vatZakupu", typeof(decimal), false);
            dt.ColumnAdd("iloscZakupiona", typeof(decimal), false);
            dt.ColumnAdd("dataWaznosci", typeof(DateTime), true);
            dt.ColumnAdd("seria", typeof(string), true, 32);
            dt.ColumnAdd("terminPlatnosci", typeof(DateTime), true);
            dt.ColumnAdd("nipDostawcy", typeof(string), false, 16);
            dt.ColumnAdd("ean", typeof(string), true, 32);
            dt.ColumnAdd("cenaZakupuNetto", typeof(decimal), false);
            dt.ColumnAdd("cenaZakupuNettoRabat", typeof(decimal), false);
            dt.ColumnAdd("cenaDetaliczna", typeof(decimal), true);
            dt.ColumnAdd("wartoscPodatku", typeof(decimal), true);
            dt.ColumnAdd("dataAktualizacji", typeof(DateTime), false);
            dt.ColumnAdd("idDostawcy", typeof(int), true);
            dt.ColumnAdd("regonDostawcy", typeof(string), true, 10);
            dt.ColumnAdd("idDostawcyZRejestru", typeof(string), true, 10);
            dt.ColumnAdd("wielkoscOpakowania", typeof(decimal), true);

            return dt;
        }

        /// <summary>
        /// Neuca purchase corrections: numerDokumentu and numerDokumentuPierwotnego share a
        /// 64-character limit, and the values after correction sit in the PoKorekcie columns.
        /// </summary>
        protected DataTable CreateTablePurchaseCorrectionNeuca()
        {
            var dt = new DataTable("PurchaseCorrectionNeuca");
            dt.ColumnAdd("idApteki", typeof(int));
            dt.ColumnAdd("idZakupu", typeof(long));
            dt.ColumnAdd("dataPrzyjecia", typeof(DateTime));
            dt.ColumnAdd("dataWystawienia", typeof(DateTime));
            dt.ColumnAdd("nazwaDostawcy", typeof(string), false, 128);
            dt.ColumnAdd("nipDostawcy", typeof(string), false, 16);
            dt.ColumnAdd("typDokumentu", typeof(string), false, 16);
            dt.ColumnAdd("numerDokumentu", typeof(string), false, 64);
            dt.ColumnAdd("numerDokumentuPierwotnego", typeof(string), false, 64);
            dt.ColumnAdd("idTowaru", typeof(int), false);
            dt.ColumnAdd("bazyl", typeof(string), true, 32);
            dt.ColumnAdd("nazwaTowaru", typeof(string), true, 64);
            dt.ColumnAdd("ean", typeof(string), true, 32);
            dt.ColumnAdd("seriaPoKorekcie", typeof(string), true, 32);
            dt.ColumnAdd("dataWaznosciPoKorekcie", typeof(DateTime), true);
            dt.ColumnAdd("vatZakupuPoKorekcie", typeof(decimal), false);
            dt.ColumnAdd("cenaZakupuNettoRabatPoKorekcie", typeof(decimal), false);
            dt.ColumnAdd("iloscKorekty", typeof(decimal), false);
            dt.ColumnAdd("dataAktualizacji", typeof(DateTime), false);
            dt.ColumnAdd("idDostawcy", typeof(int), true);
            dt.ColumnAdd("regonDostawcy", typeof(string), true, 10);
            dt.ColumnAdd("idDostawcyZRejestru", typeof(string), true, 10);

            return dt;
        }

        /// <summary>
        /// Deleted sales by ExtKey with their sale date. ExtKey is limited to 32 like Sale.ExtKey,
        /// but unlike PurchaseDeleted no primary key is set, so the same key may appear more than
        /// once.
        /// </summary>
        protected DataTable CreateTableSaleDeleted()
        {
            var dt = new DataTable("SaleDeleted")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"SaleDate", typeof(DateTime)}
                    }
            };
            dt.Columns["ExtKey"].MaxLength = 32;

            return dt;
        }

        protected DataTable CreateTableSaleReport()
        {
            var dt = new DataTable("SaleReport");
            dt.ColumnAdd("SellerName", typeof(string), true, 100);
            dt.ColumnAdd("ExtKey", typeof(string), false, 32);
            dt.ColumnAdd("ItemName", typeof(string), false, 128);
            dt.ColumnAdd("Quantity", typeof(decimal), false);
            dt.ColumnAdd("Receiver", typeof(string), true);

            // CurrentQuantity and PurchaseValueNet pass -1 as the length, which is DataColumn's
            // value for no limit.
            dt.ColumnAdd("CurrentQuantity", typeof(decimal), true, -1);
            dt.ColumnAdd("PurchaseValueNet", typeof(decimal), true, -1);

            return dt;
        }

        /// <summary>
        /// Per-item daily statistics. DaySum is a double, not a decimal like the other amounts, so
        /// it is subject to floating-point rounding when summed or compared.
        /// </summary>
        protected DataTable CreateTableSaleStatistics()
        {
            var dt = new DataTable("SaleStatistics")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"DaySum", typeof(double)},
                        {"DayTrans", typeof(int)},
                        {"SaleDay", typeof(DateTime)},
                    }
            };
            dt.ColumnAdd("Receiver", typeof(string), true);

            return dt;
        }

        /// <summary>
        /// Cargo sale totals per item, built with Columns.Add so every column is nullable and
        /// unlimited; PrimaryKeySet on ExtKey allows only one row per item.
        /// </summary>
        protected DataTable CreateTableCargoSale()
        {
            var dt = new DataTable("RepCargoSaleItem");
            dt.Columns.Add("ExtKey", typeof(string));
            dt.Columns.Add("ItemIndex", typeof(string));
            dt.Columns.Add("SaleValueNet", typeof(decimal));
            dt.Columns.Add("SaleQuantity", typeof(decimal));
            dt.Columns.Add("PurchaseValueNet", typeof(decimal));

            dt.PrimaryKeySet("ExtKey");

            return dt;
        }

        /// <summary>
        /// Current stock quantity per item ExtKey, with the same 32-character key limit as
        /// StoreItem.
        /// </summary>
        protected DataTable CreateTableStoreCurrentQuantity()
        {
            var dt = new DataTable("StoreCurrentQuantity")
            {
                Columns =
                    {
                        {"ExtKey", typeof(string)},
                        {"Quantity", typeof(decimal)},
                    }
            };

            dt.Columns["ExtKey"].MaxLength = 32;

            return dt;
        }

        /// <summary>
        /// Maps items to groups: each row pairs a group id and name with an item ExtKey, so one
        /// group name repeats across its items. Only GroupName is limited, to 50 characters.
        /// </summary>
        protected DataTable CreateTableStoreItemGroup()
        {
            var dt = new DataTable("StoreItemGroup")
            {
                Columns =
                    {
                        {"StoreItemGroupId", typeof(string) },
                        {"GroupName", typeof(string) },
                        {"ExtKey", typeof(string) }
                    }
            };

            dt.Columns["GroupName"].MaxLength = 50;

            return dt;
        }

        /// <summary>
        /// The table is named Invoices, not after the method, and no length limits or key are set.
        /// </summary>
        protected DataTable CreateTableInvoiceForLinking()
        {
            var dt = new DataTable("Invoices")
            {
                Columns =
                    {
                        {"PurchaseDate", typeof (DateTime)},
                        {"DocNumber", typeof (string)},
                        {"Positions", typeof (int)},
                        {"ExtKeySupplier", typeof (string)}
                    }
            };
            return dt;
        }

        protected DataTable CreateTableTerminalLastSale()
        {
            var dt = new DataTable("TerminalLastSale");
            dt.ColumnAdd("SaleNumber", typeof(string), true);
            dt.ColumnAdd("Quantity", typeof(decimal), true);
            dt.ColumnAdd("TotalValueDiscountGross", typeof(decimal), true);
            return dt;
        }
    }
}
