using System;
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
        private static long product, store;

        /// <summary>新库：一个商品在一个仓库入库 10 个、单价 5。</summary>
        private static void Open()
        {
            TestDb.Open();
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var p = new ProductS { Name = "商品", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id };
            Assert.Equal(OK, p.Insert());
            product = p.Id;
            var s = new StoreS { Name = "总仓" };
            Assert.Equal(OK, s.Insert());
            store = s.Id;
            var receipt = new StoreOrderS(StoreOrderS.EnumFlag.入库单) { StoreSId = s.Id };
            receipt.ProductSList.Add(TestDb.Line(p.Id, 10, 5));
            Assert.Equal(OK, receipt.Insert());
            Assert.Equal(OK, receipt.ShenHe());
        }

        /// <summary>出库单选仓库后审核（StoreSIO 的 保存）。</summary>
        private static void Issue(string orderNO)
        {
            var issue = StoreOrderS.GetObject(orderNO + "0001");
            Assert.Equal(StoreOrderS.EnumFlag.出库单, issue.Flag);
            issue.StoreSId = store;
            Assert.Equal(OK, issue.ShenHe());
        }

        /// <summary>收付款窗口按应收金额审核单据最新的收款单。</summary>
        private static void Receive(string orderNO)
        {
            var pay = PayS.GetObjectByRelatedOrderNO(orderNO);
            pay.RealMoney = pay.Money;
            Assert.Equal(OK, pay.ShenHe(false));
        }

        /// <summary>
        /// 销售订单保存（PF 单号）、审核生成出库单；出库单选仓库审核后销售单入账、库存减少、生成整单金额的收款单。
        /// 审核与入账的订单不能修改或作废。
        /// </summary>
        [Fact]
        public void AuditedSalesOrderIsPostedByItsIssueOrder()
        {
            Open();
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = DbDefine.posUserId };
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, order.Insert());
            order.ProductSList.Add(TestDb.Line(product, 4, 8));
            Assert.Equal(OK, order.Insert());
            Assert.Matches("^PF\\d{6}DD0001$", order.OrderNO);
            Assert.Equal(OK, order.ShenHe());
            Assert.Equal(Locked, order.Update());
            Assert.Equal(Locked, order.ZuoFei());

            Issue(order.OrderNO);

            var posted = SalesOrderS.GetObject(order.OrderNO);
            Assert.Equal(SalesOrderS.EnumEnable.入账, posted.Enable);
            Assert.Equal(Locked, posted.ZuoFei());
            Assert.Equal(6, ProductSInStoreS.GetQuantity(product, new[] { store }));
            var pay = PayS.GetObjectByRelatedOrderNO(order.OrderNO);
            Assert.Equal(PayS.EnumFlag.收款单, pay.Flag);
            Assert.Equal(32, pay.Money);
        }

        /// <summary>96 的订单预收 10：预收款审核后出库，入账的收款单只收余款，现金共增加 96。</summary>
        [Fact]
        public void PaidAdvanceIsBookedOnce()
        {
            Open();
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = DbDefine.posUserId, Advance = 10 };
            order.ProductSList.Add(TestDb.Line(product, 8, 12));
            Assert.Equal(OK, order.Insert());
            Assert.Equal(OK, order.ShenHe());
            var cash = TestDb.Cash();

            Receive(order.OrderNO);
            Issue(order.OrderNO);
            Receive(order.OrderNO);

            Assert.Equal(cash + 96, TestDb.Cash());
        }

        /// <summary>A member customer (active type earns points) and a scored product.</summary>
        internal static ProductS Setup(out CorS member, out StoreS store)
        {
            var vipType = new UniqueS(UniqueS.EnumFlag.会员分类) { Name = "金卡", BoolValue = true };
            Assert.Equal(OK, vipType.Insert());
            member = new CorS { Name = "会员", GroupSId = GroupS.GetList(GroupS.EnumFlag.客商分类, null).First().Id, VipUsed = true, VipNO = "V1", VipUniqueSId = vipType.Id, VipDateEnd = DateTime.Now.AddYears(1) };
            Assert.Equal(OK, member.Insert());
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var p = new ProductS { Name = "商品", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售, IsScore = true };
            Assert.Equal(OK, p.Insert());
            store = new StoreS { Name = "总仓", ShopFlag = "MD01" };
            Assert.Equal(OK, store.Insert());
            return p;
        }

        [Fact]
        public void SalesPointsAreConfirmedOnceWhenAdvanceAndRestArePaid()
        {
            TestDb.Open();
            CorS member; StoreS store;
            var p = Setup(out member, out store);
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = member.Id, Advance = 3 };
            order.ProductSList.Add(TestDb.Line(p.Id, 4, 8));
            Assert.Equal(OK, order.Insert());
            Assert.Equal(OK, order.ShenHe());

            var advance = PayS.GetObjectByRelatedOrderNO(order.OrderNO);
            advance.RealMoney = 3;
            Assert.Equal(OK, advance.ShenHe(false));
            Assert.Equal(32, CorS.GetObject(member.Id).VipRemainIntegral);

            var issue = StoreOrderS.GetObject(order.OrderNO + "0001");
            issue.StoreSId = store.Id;
            Assert.Equal(OK, issue.ShenHe());
            var rest = PayS.GetObjectByRelatedOrderNO(order.OrderNO);
            Assert.NotEqual(advance.Id, rest.Id);
            rest.RealMoney = rest.Money;
            Assert.Equal(OK, rest.ShenHe(false));
            Assert.Equal(32, CorS.GetObject(member.Id).VipRemainIntegral);
        }

        [Fact]
        public void AutoAuditorAuditsASavedSalesOrder()
        {
            TestDb.Open();
            CorS member; StoreS store;
            var p = Setup(out member, out store);
            SysConfig.SysConfigParams.AutoAuditor = true;
            var order = new SalesOrderS(SalesOrderS.EnumFlag.销售订单) { CorSId = member.Id };
            order.ProductSList.Add(TestDb.Line(p.Id, 1, 8));
            Assert.Equal(OK, order.Insert());
            Assert.Equal(SalesOrderS.EnumEnable.审核, SalesOrderS.GetObject(order.OrderNO).Enable);
            Assert.NotNull(StoreOrderS.GetObject(order.OrderNO + "0001"));
        }
    }
}
