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
    }
}
