using System.Collections.Generic;
using System.Data;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// The data-layer path DataExchange's offline POS orders rest on.
    /// </summary>
    public class DataExchangeTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        [Fact]
        public void OfflineOrderRowIsBookedFromUploadedProductSIOAndFoundByItsGuid()
        {
            TestDb.Open();
            StoreS store;
            var product = TestDb.Product(out store);
            TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 2, 5);
            // The offline row as DataExchange reads it; its ProductSIO rows are already on the server.
            DataRow row = SQLdata.GetDataRows("select * from PosOrderS", new object[0]).Cast<DataRow>().Single();
            var guid = row["GuidString"] as string;
            SQLdata.ExecuteNonQuery("delete from PosOrderS", new object[0]);
            var cash = TestDb.Cash();

            Assert.Equal(OK, PosOrderS.RowToClass(row, true).InsertOffLine());

            Assert.Equal(-4, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
            Assert.Equal(cash + 10, TestDb.Cash());
            Assert.NotNull(SQLdata.ExecuteScalar("select Id from PosOrderS where GuidString=@p0", new object[] { guid }));
            // Sent again after a stale upload index: not booked twice.
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已存在_不能重复插入, PosOrderS.RowToClass(row, true).InsertOffLine());
            Assert.Equal(-4, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
        }

        [Fact]
        public void TwoTillsOrdersOfOneDayUploadedLeaveTheRightStock()
        {
            // Each till sells one unit on its own local database.
            var orders = new List<DataRow>();
            var lines = new List<ProductSIO>();
            StoreS store;
            foreach (var posNO in new[] { "P01", "P02" })
            {
                TestDb.Open();
                var sold = TestDb.Product(out store);
                var order = new PosOrderS(PosOrderS.EnumFlag.POS销售单) { StoreSId = store.Id, PosNO = posNO };
                order.ProductSList.Add(TestDb.Line(sold.Id, 1, 5));
                Assert.Equal(OK, order.Insert());
                orders.Add(SQLdata.GetDataRows("select * from PosOrderS", new object[0]).Cast<DataRow>().Single());
                lines.AddRange(ProductSIO.GetList(null, null, null, null, null));
            }

            // The server gets both tills' ProductSIO rows, then books their orders.
            TestDb.Open();
            var product = TestDb.Product(out store);
            foreach (var line in lines)
                Assert.Equal(OK, line.Insert());
            foreach (var row in orders)
                Assert.Equal(OK, PosOrderS.RowToClass(row, true).InsertOffLine());
            Assert.Equal(-2, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
        }

        /// <summary>Name, type, NOT NULL and default of each column of ProductS, by name.</summary>
        private static string[] Columns()
        {
            return SQLdata.GetDataRows("select name, upper(type), \"notnull\", dflt_value from pragma_table_info('ProductS') order by name", new object[0])
                .Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void UpgradedDatabaseHoldsTheColumnsOfANewOne()
        {
            TestDb.Open();
            var columns = Columns();
            // ProductS as at version 50.2, then Update502's SQLite statements (009 MainWindow) add these columns.
            foreach (var column in new[] { "RackId INTEGER", "RowId INTEGER", "Volume REAL", "GrossWeight REAL", "NetWeight REAL" })
            {
                SQLdata.ExecuteNonQuery("ALTER TABLE ProductS DROP COLUMN " + column.Split(' ')[0], new object[0]);
                SQLdata.ExecuteNonQuery("ALTER TABLE ProductS ADD " + column, new object[0]);
            }

            // DataExchange's download writes the server's ProductS rows, nulls included, into the POS machine's new database.
            Assert.Equal(columns, Columns());
        }
    }
}
