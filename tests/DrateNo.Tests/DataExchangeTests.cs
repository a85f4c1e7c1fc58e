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

        private static ProductS NewProduct(out StoreS store)
        {
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var product = new ProductS { Name = "扳手", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售 };
            Assert.Equal(OK, product.Insert());
            store = new StoreS { Name = "门店仓", ShopFlag = "MD01" };
            Assert.Equal(OK, store.Insert());
            return product;
        }

        [Fact]
        public void OfflineOrderRowIsBookedFromUploadedProductSIOAndFoundByItsGuid()
        {
            TestDb.Open();
            StoreS store;
            var product = NewProduct(out store);
            var order = new PosOrderS(PosOrderS.EnumFlag.POS销售单) { StoreSId = store.Id, PosNO = "P01" };
            var line = TestDb.Line(product.Id, 2, 5);
            order.ProductSList.Add(line);
            Assert.Equal(OK, order.Insert());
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
            var lines = new List<DataRow>();
            StoreS store;
            foreach (var posNO in new[] { "P01", "P02" })
            {
                TestDb.Open();
                var sold = NewProduct(out store);
                var order = new PosOrderS(PosOrderS.EnumFlag.POS销售单) { StoreSId = store.Id, PosNO = posNO };
                order.ProductSList.Add(TestDb.Line(sold.Id, 1, 5));
                Assert.Equal(OK, order.Insert());
                orders.Add(SQLdata.GetDataRows("select * from PosOrderS", new object[0]).Cast<DataRow>().Single());
                lines.AddRange(SQLdata.GetDataRows("select * from ProductSIO", new object[0]).Cast<DataRow>());
            }

            // The server gets both tills' ProductSIO rows, then books their orders.
            TestDb.Open();
            var product = NewProduct(out store);
            foreach (var line in lines)
            {
                var columns = line.Table.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "Id").ToList();
                SQLdata.ExecuteNonQuery("insert into ProductSIO(" + string.Join(",", columns.Select(c => c.ColumnName)) + ") values(" +
                    string.Join(",", columns.Select((c, i) => "@p" + i)) + ")", columns.Select(c => line[c]).ToArray());
            }
            foreach (var row in orders)
                Assert.Equal(OK, PosOrderS.RowToClass(row, true).InsertOffLine());
            Assert.Equal(-2, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
        }

        /// <summary>Name, type, NOT NULL and default of each column of a table, by name.</summary>
        private static string[] Columns(string table)
        {
            return SQLdata.GetDataRows("select name, upper(type), \"notnull\", dflt_value from pragma_table_info(@p0) order by name", new object[] { table })
                .Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void UpgradedDatabaseHoldsTheColumnsOfANewOne()
        {
            TestDb.Open();
            var product = Columns("ProductS");
            var project = Columns("ProjectS");
            // The tables as at version 50.1, then Update501's and Update502's SQLite statements (009 MainWindow).
            foreach (var column in new[] { "ProductS DROP COLUMN RackId", "ProductS DROP COLUMN RowId", "ProductS DROP COLUMN Volume",
                "ProductS DROP COLUMN GrossWeight", "ProductS DROP COLUMN NetWeight", "ProjectS DROP COLUMN Url",
                "ProjectS ADD Url text", "ProductS ADD RackId INTEGER", "ProductS ADD RowId INTEGER", "ProductS ADD Volume REAL",
                "ProductS ADD GrossWeight REAL", "ProductS ADD NetWeight REAL" })
                SQLdata.ExecuteNonQuery("ALTER TABLE " + column, new object[0]);

            // DataExchange's download writes the server's rows, nulls included, into the POS machine's new database.
            Assert.Equal(product, Columns("ProductS"));
            Assert.Equal(project, Columns("ProjectS"));
        }
    }
}
