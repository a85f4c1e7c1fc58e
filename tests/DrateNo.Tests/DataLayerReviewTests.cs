using System;
using System.Data;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// Member points and automatic audit, as CPU runs them from the writers.
    /// </summary>
    public class DataLayerReviewTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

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
        public void OfflinePosOrderAddsItsPointsToTheMember()
        {
            TestDb.Open();
            CorS member; StoreS store;
            var p = Setup(out member, out store);
            var order = new PosOrderS(PosOrderS.EnumFlag.POS销售单) { StoreSId = store.Id, PosNO = "P01", CorSId = member.Id };
            order.ProductSList.Add(TestDb.Line(p.Id, 2, 5));
            Assert.Equal(OK, order.Insert());
            // The server holds the uploaded ProductSIO rows, but neither the order nor its points yet.
            DataRow row = SQLdata.GetDataRows("select * from PosOrderS", new object[0]).Cast<DataRow>().Single();
            SQLdata.ExecuteNonQuery("delete from PosOrderS", new object[0]);
            SQLdata.ExecuteNonQuery("update CorS set VipRemainIntegral=0 where Id=@p0", new object[] { member.Id });

            Assert.Equal(OK, PosOrderS.RowToClass(row, true).InsertOffLine());
            Assert.Equal(10, CorS.GetObject(member.Id).VipRemainIntegral);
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
