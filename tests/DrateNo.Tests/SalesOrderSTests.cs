/*
 * Follows a sales order from save through approval, its issue stock order and its receipt,
 * checking stock, cash and member points along the way. Open gives each test a new database with
 * 10 of a points product booked in at 5. Issue sets the store on the stock order numbered as the
 * order number plus 0001 and approves it. Receive approves the order's latest 收款单 for its full
 * amount. The tests call these helpers in the order a user would.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class SalesOrderSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;
        private const DataTableS.EnumDatabaseStatus Locked = DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
        /// <summary>
        /// Open fills these for the test that calls it.
        /// </summary>
        private static long product, store;

        /// <summary>新库：一个积分商品在一个仓库入库 10 个、单价 5。</summary>
        private static void Open()
        {
            TestDb.Open();
            StoreS s;
            product = TestDb.Product(out s, true).Id;
            store = s.Id;
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.入库单, store, product, 10, 5);
        }

        /// <summary>出库单选仓库后审核（StoreSIO 的 保存）。</summary>
        private static void Issue(string orderNO)
        {
            var issue = StoreOrderS.GetObject(orderNO + "0001");
            Assert.Equal(StoreOrderS.EnumFlag.出库单, issue.Flag);
            issue.StoreSId = store;
            // The store is chosen on the issue before it is approved.
            Assert.Equal(OK, issue.ShenHe());
        }

        /// <summary>收付款窗口按应收金额审核单据最新的收款单。</summary>
        private static void Receive(string orderNO)
        {
            var pay = PayS.GetObjectByRelatedOrderNO(orderNO);
            // Receiving exactly the amount due leaves nothing outstanding.
            pay.RealMoney = pay.Money;
            Assert.Equal(OK, pay.ShenHe(false));
        }

        /// <summary>
        /// 销售订单保存（PF 单号）、审核生成出库单；出库单选仓库审核后销售单入账、库存减少、生成整单金额的收款单。
        /// 审核与入账的订单不能修改或作废；积分记给订单所填的会员。
        /// </summary>
        [Fact]
        public void AuditedSalesOrderIsPostedByItsIssueOrder()
        {
            Open();
            var member = TestDb.Member();
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = DbDefine.posUserId, VipId = member.Id };
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, order.Insert());
            order.ProductSList.Add(TestDb.Line(product, 4, 8));
            Assert.Equal(OK, order.Insert());
            // PF prefix, six digits, then serial 0001 for the first order.
            Assert.Matches("^PF\\d{6}DD0001$", order.OrderNO);
            Assert.Equal(OK, order.ShenHe());
            Assert.Equal(Locked, order.Update());
            Assert.Equal(Locked, order.ZuoFei());

            Issue(order.OrderNO);

            var posted = SalesOrderS.GetObject(order.OrderNO);
            Assert.Equal(SalesOrderS.EnumEnable.入账, posted.Enable);
            Assert.Equal(Locked, posted.ZuoFei());
            // The 10 booked in minus the 4 issued leaves 6.
            Assert.Equal(6, ProductSInStoreS.GetQuantity(product, new[] { store }));
            var pay = PayS.GetObjectByRelatedOrderNO(order.OrderNO);
            Assert.Equal(PayS.EnumFlag.收款单, pay.Flag);
            // The receipt is for the whole order: 4 × 8 = 32.
            Assert.Equal(32, pay.Money);
            // 订单所填会员（不是客户）在收款审核后得积分。
            Receive(order.OrderNO);
            // Receiving 32 earns 32 points, credited to the member in VipId.
            Assert.Equal(32, CorS.GetObject(member.Id).VipRemainIntegral);
        }

        /// <summary>
        /// 会员的 96 的订单预收 10：预收款审核后出库，入账的收款单只收余款，现金共增加 96；
        /// 积分在预收款审核时确认，余款审核时不再加。
        /// </summary>
        [Fact]
        public void PaidAdvanceAndItsPointsAreBookedOnce()
        {
            Open();
            var member = TestDb.Member();
            // Here the member is the customer itself, and the order is 8 × 12 = 96 with 10 paid in
            // advance.
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = member.Id, Advance = 10 };
            order.ProductSList.Add(TestDb.Line(product, 8, 12));
            Assert.Equal(OK, order.Insert());
            Assert.Equal(OK, order.ShenHe());
            var cash = TestDb.Cash();

            // The first receipt after approval is the advance bill, and approving it already
            // credits the whole order's 96 points.
            Receive(order.OrderNO);
            Assert.Equal(96, CorS.GetObject(member.Id).VipRemainIntegral);
            Issue(order.OrderNO);
            // The remaining receipt is for 86, so cash rises by 10 + 86 = 96 and the points stay
            // at 96.
            Receive(order.OrderNO);

            Assert.Equal(cash + 96, TestDb.Cash());
            Assert.Equal(96, CorS.GetObject(member.Id).VipRemainIntegral);
        }

        [Fact]
        public void AutoAuditorAuditsASavedSalesOrder()
        {
            Open();
            // AutoAuditor is static configuration. With it on, Insert approves the order and
            // creates its issue stock order at once.
            SysConfig.SysConfigParams.AutoAuditor = true;
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = DbDefine.posUserId };
            order.ProductSList.Add(TestDb.Line(product, 1, 8));
            Assert.Equal(OK, order.Insert());
            Assert.Equal(SalesOrderS.EnumEnable.审核, SalesOrderS.GetObject(order.OrderNO).Enable);
            Assert.NotNull(StoreOrderS.GetObject(order.OrderNO + "0001"));
        }
    }
}
