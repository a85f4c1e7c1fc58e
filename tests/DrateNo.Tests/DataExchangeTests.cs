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
        public void TwoTillsOrdersOfOneDayUploadedLeaveTheRightStockAndNumbers()
        {
            // Till P10 sells one unit on its own local database.
            TestDb.Open();
            StoreS store;
            var product = TestDb.Product(out store);
            TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 1, 5, posNO: "P10");
            var offline = SQLdata.GetDataRows("select * from PosOrderS", new object[0]).Cast<DataRow>().Single();
            var lines = ProductSIO.GetList(null, null, null, null, null);

            // On the server till P1, whose machine number P10's begins with, sells twice; P10's order and lines are uploaded; P1 sells again.
            TestDb.Open();
            product = TestDb.Product(out store);
            for (int i = 0; i < 2; i++)
                TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 1, 5, posNO: "P1");
            foreach (var line in lines)
                Assert.Equal(OK, line.Insert());
            Assert.Equal(OK, PosOrderS.RowToClass(offline, true).InsertOffLine());
            TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 1, 5, posNO: "P1");

            Assert.Equal(4, SQLdata.GetDataRows("select distinct OrderNO from PosOrderS", new object[0]).Count);
            Assert.Equal(-4, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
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
