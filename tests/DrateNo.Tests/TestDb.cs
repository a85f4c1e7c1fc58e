using System;
using System.IO;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// Opens a fresh database the way the program does: a new SQLite file through SQLdata.SqlConfig,
    /// which builds the schema, the default data and the root user. Then the rows that several parts' tests start from.
    /// </summary>
    static class TestDb
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        public static void Open()
        {
            string file = Path.Combine(Path.GetTempPath(), "drateNo_test_" + System.Guid.NewGuid().ToString("N") + ".db");
            DbDefine.dbFile = file;
            SQLdata.SqlConfig = new SQLdata.SqlString(DataType.SQLITE, "", file, 0, "", "", 0, 0);
        }

        /// <summary>Balance of the cash account (现金).</summary>
        public static double Cash()
        {
            return (double)SQLdata.ExecuteScalar("select DoubleValue from UniqueS where Id=@p0", new object[] { DbDefine.cashBankId });
        }

        /// <summary>A product as an order line, with its quantity and price.</summary>
        public static ProductS Line(long productSId, double quantity, double price)
        {
            var p = ProductS.GetObject(null, productSId);
            p._TempQuantity = quantity;
            p._TempPrice = price;
            return p;
        }

        /// <summary>A product (商品, in its own unit 个, of the first product group) and a store (总仓, shop MD01).</summary>
        public static ProductS Product(out StoreS store, bool isScore = false)
        {
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var product = new ProductS { Name = "商品", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id, IsScore = isScore };
            Assert.Equal(OK, product.Insert());
            store = new StoreS { Name = "总仓", ShopFlag = "MD01" };
            Assert.Equal(OK, store.Insert());
            return product;
        }

        /// <summary>A stock order of one line, saved and audited (StoreSIO's 保存 and 审核).</summary>
        public static void PostStockOrder(StoreOrderS.EnumFlag flag, long storeSId, long productSId, double quantity, double price)
        {
            var order = new StoreOrderS(flag) { StoreSId = storeSId };
            order.ProductSList.Add(Line(productSId, quantity, price));
            Assert.Equal(OK, order.Insert());
            Assert.Equal(OK, order.ShenHe());
        }

        /// <summary>A POS order of one line from till P01 (or posNO), saved (CorSId -1 is the retail customer).</summary>
        public static PosOrderS PosOrder(PosOrderS.EnumFlag flag, long storeSId, long productSId, double quantity, double price, long corSId = -1, string posNO = "P01")
        {
            var order = new PosOrderS(flag) { StoreSId = storeSId, PosNO = posNO, CorSId = corSId };
            order.ProductSList.Add(Line(productSId, quantity, price));
            Assert.Equal(OK, order.Insert());
            return order;
        }

        /// <summary>A member customer (card V1) whose card type earns points.</summary>
        public static CorS Member()
        {
            var vipType = new UniqueS(UniqueS.EnumFlag.会员分类) { Name = "金卡", BoolValue = true };
            Assert.Equal(OK, vipType.Insert());
            var member = new CorS { Name = "会员", GroupSId = GroupS.GetList(GroupS.EnumFlag.客商分类, null).First().Id, VipUsed = true, VipNO = "V1", VipUniqueSId = vipType.Id, VipDateEnd = DateTime.Now.AddYears(1) };
            Assert.Equal(OK, member.Insert());
            return member;
        }
    }
}
