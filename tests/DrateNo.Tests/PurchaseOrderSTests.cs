/*
 * Tests purchase orders: saving with lines and reading back, the where-clause search behind the
 * advanced search window, the locks after approval, prepayment and posting, and the order of
 * checks on insert. Open gives each test a new database with one store and two products, kept in
 * static fields. NewPurchase saves an order of 2 at 10 and 3 at 4 for the POS customer, optionally
 * with an advance. Approving an order creates a receipt numbered as the order number plus 0001,
 * and approving that receipt posts the order.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class PurchaseOrderSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;
        private const DataTableS.EnumDatabaseStatus Locked = DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;

        /// <summary>
        /// Open fills these for the test that calls it; each test calls Open first, so they point
        /// into that test's own database.
        /// </summary>
        private static long store;
        private static long[] products;

        /// <summary>新库：一个仓库和两个商品。</summary>
        private static void Open()
        {
            TestDb.Open();
            StoreS s;
            var p = TestDb.Product(out s);
            store = s.Id;
            var second = new ProductS { Name = "商品1", GroupSId = p.GroupSId, UnitId = p.UnitId };
            Assert.Equal(OK, second.Insert());
            products = new[] { p.Id, second.Id };
        }

        private static PurchaseOrderS NewPurchase(double advance = 0)
        {
            var order = new PurchaseOrderS(PurchaseOrderS.EnumFlag.采购订单) { CorSId = DbDefine.posUserId, StoreSId = store, Advance = advance };
            order.ProductSList.Add(TestDb.Line(products[0], 2, 10));
            order.ProductSList.Add(TestDb.Line(products[1], 3, 4));
            Assert.Equal(OK, order.Insert());
            return order;
        }

        [Fact]
        public void PurchaseOrderIsSavedAndReadBackWithItsLines()
        {
            Open();
            var order = NewPurchase();
            // The first order in a new database gets serial 0001 after the CG prefix and six
            // digits.
            Assert.Matches("^CG\\d{6}DD0001$", order.OrderNO);

            var saved = PurchaseOrderS.GetObject(order.OrderNO);
            // 2 × 10 + 3 × 4 = 32.
            Assert.Equal(32, saved.Money);
            Assert.Equal(PurchaseOrderS.EnumEnable.未审核, saved.Enable);
            Assert.Equal(new[] { products[0], products[1] }, saved.ProductSList.Select(p => p.Id));
            Assert.Equal(new[] { 2.0, 3.0 }, saved.ProductSList.Select(p => p._TempQuantity));
            Assert.Equal(new[] { 10.0, 4.0 }, saved.ProductSList.Select(p => p._TempPrice));
        }

        /// <summary>WindowSearch writes "表名.列名" for a table column and the bare name for a _ column (the query's alias).</summary>
        [Fact]
        public void AdvancedSearchFindsOrdersByTheListsColumns()
        {
            Open();
            var order = NewPurchase();
            NewPurchase();
            // The where fragment is appended to the list query as it stands, so a table column
            // needs its table name and a string value needs its own quotes.
            Assert.Equal(new[] { order.OrderNO }, new PurchaseOrderS().GetListByWhere(" where PurchaseOrderS.OrderNO = '" + order.OrderNO + "'")
                .Cast<PurchaseOrderS>().Select(f => f.OrderNO));

            var receipt = new StoreOrderS(StoreOrderS.EnumFlag.入库单) { StoreSId = store, CorSId = DbDefine.posUserId };
            receipt.ProductSList.Add(TestDb.Line(products[0], 1, 5));
            Assert.Equal(OK, receipt.Insert());
            // _CorSName is the query's alias for the customer name, so it is written without a
            // table prefix.
            Assert.Equal(receipt.OrderNO, new StoreOrderS().GetListByWhere(" where _CorSName like '%零售%' and StoreOrderS.Flag = '0'").Cast<StoreOrderS>().Single().OrderNO);
        }

        [Fact]
        public void PurchaseOrderThatIsAuditedPrepaidOrPostedIsRefused()
        {
            Open();
            var audited = NewPurchase();
            Assert.Equal(OK, audited.ShenHe());
            Assert.Equal(PurchaseOrderS.EnumEnable.审核, audited.Enable);
            Assert.Equal(Locked, audited.Update());
            Assert.Equal(Locked, audited.ZuoFei());

            var prepaid = NewPurchase(5);
            Assert.Equal(OK, prepaid.ShenHe());
            // An order with an advance goes to 预付款 on approval instead of 审核.
            Assert.Equal(PurchaseOrderS.EnumEnable.预付款, prepaid.Enable);
            Assert.Equal(Locked, prepaid.Update());

            // 审核生成入库单（来源单号 + 流水）；入库单审核后采购单入账，库存增加。
            var stockOrder = StoreOrderS.GetObject(audited.OrderNO + "0001");
            Assert.Equal(StoreOrderS.EnumFlag.入库单, stockOrder.Flag);
            Assert.Equal(OK, stockOrder.ShenHe());
            var posted = PurchaseOrderS.GetObject(audited.OrderNO);
            Assert.Equal(PurchaseOrderS.EnumEnable.入账, posted.Enable);
            Assert.Equal(Locked, posted.Update());
            Assert.Equal(Locked, posted.ZuoFei());
            // The posted receipt carried the order's 3 of the second product into the store.
            Assert.Equal(3, ProductSInStoreS.GetQuantity(products[1], new[] { store }));
        }

        [Fact]
        public void PurchaseOrderNeedsLinesStoreAndSupplier()
        {
            Open();
            var order = new PurchaseOrderS(PurchaseOrderS.EnumFlag.采购订单) { CorSId = DbDefine.posUserId, StoreSId = store };
            // Each fix uncovers the next failure: lines are checked first, then the store, then
            // the supplier.
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, order.Insert());
            order.ProductSList.Add(TestDb.Line(products[0], 1, 1));
            order.StoreSId = -1;
            Assert.Equal(DataTableS.EnumDatabaseStatus.仓库验证失败, order.Insert());
            order.StoreSId = store;
            order.CorSId = -1;
            Assert.Equal(DataTableS.EnumDatabaseStatus.客商验证失败, order.Insert());
        }
    }
}
