/*
 * Runs the data-layer queries behind the report windows on small data sets built in each test.
 * These are the gross-profit list of posted sales and returns, retail totals, per-store points
 * rules, member point rows by date, and purchase orders by status for price changes. Stock is
 * booked in with TestDb.PostStockOrder so that later sales have a cost. A sales order reaches the
 * reports only once its stock order, numbered as the order number plus 0001, has a store set and
 * is approved.
 */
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

        [Fact]
        public void GrossProfitReportListsPostedSalesAndTheirReturnsOnly()
        {
            TestDb.Open();
            StoreS s;
            long a = TestDb.Product(out s).Id;
            var shop = new StoreS { Name = "门店" };
            Assert.Equal(OK, shop.Insert());
            // Ten in at 5 sets the cost used for the profit figures below.
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.入库单, s.Id, a, 10, 5);
            // This plain issue and the transfer below move stock but are not sales, so neither may
            // appear in the report.
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.出库单, s.Id, a, 1, 9);
            var transfer = new AllocationS { StoreSOutId = s.Id, StoreSInId = shop.Id };
            transfer.ProductSList.Add(TestDb.Line(a, 2, 5));
            Assert.Equal(OK, transfer.Insert());
            Assert.Equal(OK, transfer.ShenHe());
            // One sales order and one sales return, each 1 at 8. Each list entry is the number of
            // the stock order its approval created, since the report rows refer to that number.
            var orders = new[] { SalesOrderS.EnumFlag.销售订单, SalesOrderS.EnumFlag.销售退货单 }.Select(flag =>
            {
                var order = new SalesOrderS(flag) { CorSId = DbDefine.posUserId };
                order.ProductSList.Add(TestDb.Line(a, 1, 8));
                Assert.Equal(OK, order.Insert());
                Assert.Equal(OK, order.ShenHe());
                var io = StoreOrderS.GetObject(order.OrderNO + "0001");
                // The stock order needs a store before it is approved.
                io.StoreSId = s.Id;
                Assert.Equal(OK, io.ShenHe());
                return io.OrderNO;
            }).ToList();
            orders.Add(TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, s.Id, a, 2, 7).OrderNO);
            orders.Add(TestDb.PosOrder(PosOrderS.EnumFlag.POS退货单, s.Id, a, 1, 7).OrderNO);

            // 商品毛利表: sales (negative quantity) and returns (positive), neither the plain issue nor the transfer.
            var rows = ProductSIO.GetListOfSales(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), null, null);
            Assert.Equal(orders.OrderBy(n => n), rows.Select(r => r.RelatedOrderNO).OrderBy(n => n));
            // Sales count negative and returns positive: −1 + 1 − 2 + 1 = −1.
            Assert.Equal(-1, rows.Sum(r => r.Quantity));
            // The sales order's line is 1 at 8 against a cost of 5, so 8 − 5 = 3.
            Assert.Equal(3, rows.Single(r => r.RelatedOrderNO == orders[0])._GrossProfit);
            Assert.True(rows.Single(r => r.RelatedOrderNO == orders[1])._GrossProfit < 0);
            // Nothing was sold from the second store, so filtering by it gives no rows.
            Assert.Empty(ProductSIO.GetListOfSales(null, null, new[] { shop.Id }, null));
        }

        [Fact]
        public void RetailReportCountsReturnsAgainstSales()
        {
            TestDb.Open();
            StoreS s;
            long a = TestDb.Product(out s).Id;
            TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, s.Id, a, 1, 20);
            TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, s.Id, a, 1, 8);
            TestDb.PosOrder(PosOrderS.EnumFlag.POS退货单, s.Id, a, 1, 4);

            // 零售统计表: the orders of the window's dates and stores, summed as sales.
            var list = PosOrderS.GetList(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), new[] { s.Id }, null, new long[0], new PosOrderS.EnumFlag[0]);
            // Two sales, 20 and 8, less a return of 4, give 24.
            Assert.Equal(24, list.Sum(f => f._SalesMoney));
        }

        [Fact]
        public void PointsRuleReportGivesNameAndPointsOfEachProductInStock()
        {
            TestDb.Open();
            StoreS s;
            var plain = TestDb.Product(out s);
            var scored = new ProductS { Name = "积分商品", GroupSId = plain.GroupSId, UnitId = plain.UnitId, IsScore = true, SalesPrice = 20 };
            Assert.Equal(OK, scored.Insert());
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.入库单, s.Id, plain.Id, 5, 10);
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.入库单, s.Id, scored.Id, 5, 10);
            // The points ratio is set after the stock is in, and the list reads it when computing
            // Score.
            SysConfig.SysConfigParams.ScoreValue = 4;

            // 积分规则表: the chosen store's rows, named, with the points one sale at the sales price earns.
            var rows = ProductSInStoreS.GetList(new[] { s.Id }, null).ToList();
            Assert.Equal(new[] { "商品", "积分商品" }, rows.Select(r => r._ProductSName));
            // Only the product flagged IsScore earns points, 20 ÷ 4 = 5 from its sales price; the
            // plain product gives 0.
            Assert.Equal(new[] { 0, 5.0 }, rows.Select(r => r.Score));
        }

        [Fact]
        public void PointsReportListsThePointRowsOfTheWindowsDates()
        {
            TestDb.Open();
            var member = TestDb.Member();
            StoreS store;
            var p = TestDb.Product(out store, true);
            var order = TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, store.Id, p.Id, 2, 5, member.Id);

            // 积分消费明细表's 查询.
            var row = Assert.Single(VipIO.GetList(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)));
            Assert.Equal(member.Id, row.CorSId);
            Assert.Equal(order.OrderNO, row.OrderNO);
            // Two at 5 gives 10 points, booked on the sale's order number.
            Assert.Equal(10, row.VipIntegral);
            // A window ending a day ago excludes the row just written.
            Assert.Empty(VipIO.GetList(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1)));
        }

        [Fact]
        public void PriceChangeReportReadsAuditedAndPostedOrdersOnly()
        {
            TestDb.Open();
            StoreS s;
            long a = TestDb.Product(out s).Id;
            Func<PurchaseOrderS> order = () =>
            {
                var o = new PurchaseOrderS(PurchaseOrderS.EnumFlag.采购订单) { CorSId = DbDefine.posUserId, StoreSId = s.Id };
                var line = TestDb.Line(a, 1, 3);
                o.ProductSList.Add(line);
                Assert.Equal(OK, o.Insert());
                return o;
            };
            // The draft stays unapproved and must be left out.
            var draft = order();
            var audited = order();
            Assert.Equal(OK, audited.ShenHe());
            var posted = order();
            Assert.Equal(OK, posted.ShenHe());
            // Approving the third order's receipt posts it, so the list holds one approved and one
            // posted order.
            Assert.Equal(OK, StoreOrderS.GetObject(posted.OrderNO + "0001").ShenHe());

            // 采购价格变动情况表's query: order type 采购订单, examined (审核) or posted (入账).
            var list = PurchaseOrderS.GetList(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), new[] { (int)PurchaseOrderS.EnumFlag.采购订单 },
                new[] { (int)UserS.EnumExamined.已审核, (int)PurchaseOrderS.EnumEnable.入账 }, new int[0], new int[0]);
            // Sorted by number, the audited order comes first because it was saved before the
            // posted one.
            Assert.Equal(new[] { audited.OrderNO, posted.OrderNO }, list.Select(o => o.OrderNO).OrderBy(n => n));
        }
    }
}
