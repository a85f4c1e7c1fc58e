using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>The data-layer queries the report program's windows run.</summary>
    public class ReportSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        private static long NewProduct(string name)
        {
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" + name };
            Assert.Equal(OK, unit.Insert());
            var p = new ProductS { Name = name, GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id };
            Assert.Equal(OK, p.Insert());
            return p.Id;
        }

        private static StoreOrderS StockOrder(StoreOrderS.EnumFlag flag, long store, long product, double quantity, double price)
        {
            var order = new StoreOrderS(flag) { StoreSId = store };
            var line = TestDb.Line(product, quantity, price);
            order.ProductSList.Add(line);
            Assert.Equal(OK, order.Insert());
            return order;
        }

        [Fact]
        public void GrossProfitReportListsPostedIssuesWithSalePriceOverAverageCost()
        {
            TestDb.Open();
            long a = NewProduct("甲"), b = NewProduct("乙");
            var s = new StoreS { Name = "总仓" };
            Assert.Equal(OK, s.Insert());
            Assert.Equal(OK, StockOrder(StoreOrderS.EnumFlag.入库单, s.Id, a, 10, 5).ShenHe());
            Assert.Equal(OK, StockOrder(StoreOrderS.EnumFlag.入库单, s.Id, b, 10, 5).ShenHe());
            Assert.Equal(OK, StockOrder(StoreOrderS.EnumFlag.出库单, s.Id, a, 4, 9).ShenHe());
            StockOrder(StoreOrderS.EnumFlag.出库单, s.Id, a, 1, 20); // not posted

            // 商品毛利表: outflows only, posted only, of the picked stores and products.
            var rows = ProductSIO.GetList(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), true, new[] { s.Id }, null, ProductSIO.EnumEnable.启用);
            var row = Assert.Single(rows);
            Assert.Equal(-4, row.Quantity);
            Assert.Equal(5, row.AveragePrice);
            Assert.Equal(16, row._GrossProfit);
            Assert.Equal("甲", row._ProductSName);
            Assert.Empty(ProductSIO.GetList(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), true, new[] { s.Id }, new[] { b }, ProductSIO.EnumEnable.启用));
        }

        [Fact]
        public void PriceChangeReportReadsAuditedAndPostedOrdersOnly()
        {
            TestDb.Open();
            long a = NewProduct("甲");
            var s = new StoreS { Name = "总仓" };
            Assert.Equal(OK, s.Insert());
            Func<PurchaseOrderS> order = () =>
            {
                var o = new PurchaseOrderS(PurchaseOrderS.EnumFlag.采购订单) { CorSId = DbDefine.posUserId, StoreSId = s.Id };
                var line = TestDb.Line(a, 1, 3);
                o.ProductSList.Add(line);
                Assert.Equal(OK, o.Insert());
                return o;
            };
            var draft = order();
            var audited = order();
            Assert.Equal(OK, audited.ShenHe());
            var posted = order();
            Assert.Equal(OK, posted.ShenHe());
            Assert.Equal(OK, StoreOrderS.GetObject(posted.OrderNO + "0001").ShenHe());

            // 采购价格变动情况表's query: order type 采购订单, examined (审核) or posted (入账).
            var list = PurchaseOrderS.GetList(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), new[] { (int)PurchaseOrderS.EnumFlag.采购订单 },
                new[] { (int)UserS.EnumExamined.已审核, (int)PurchaseOrderS.EnumEnable.入账 }, new int[0], new int[0]);
            Assert.Equal(new[] { audited.OrderNO, posted.OrderNO }, list.Select(o => o.OrderNO).OrderBy(n => n));
        }
    }
}
