using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// What the POS main window books when it finishes an order or a shift: a sale on account with a gift line, a return slip, a handover.
    /// </summary>
    public class POSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        private static PosOrderS Order(PosOrderS.EnumFlag flag, long storeSId, long productSId, double quantity, double price)
        {
            var order = new PosOrderS(flag) { StoreSId = storeSId, PosNO = "P01" };
            var line = TestDb.Line(productSId, quantity, price);
            order.ProductSList.Add(line);
            return order;
        }

        [Fact]
        public void SaleWithGiftThenReturnSlipBooksStockCashAndGift()
        {
            TestDb.Open();
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var product = new ProductS { Name = "扳手", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售 };
            Assert.Equal(OK, product.Insert());
            var store = new StoreS { Name = "门店仓" };
            Assert.Equal(OK, store.Insert());
            double cash = TestDb.Cash();

            var sale = Order(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 3, 4);
            sale.IsPay = false;
            sale.ZengSongUserSId = 1;
            sale.ZengSongList.Add(new ProductSInZengSongS { ProductSId = product.Id, Quantity = 1 });
            Assert.Equal(OK, sale.Insert());
            Assert.Equal(1L, (long)SQLdata.ExecuteScalar("select UserSId from ProductSInZengSongS where RelatedOrderNO=@p0 and ProductSId=@p1", new object[] { sale.OrderNO, product.Id }));

            var back = Order(PosOrderS.EnumFlag.POS退货单, store.Id, product.Id, 1, 4);
            Assert.Equal(OK, back.Insert());
            Assert.Equal(-2, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
            Assert.Equal(cash + 12 - 4, TestDb.Cash());

            // The sale was put on account (记账单); settling it takes it off the unpaid list.
            var unpaid = PosOrderS.GetListForNoPay(null, null, null, null).Cast<PosOrderS>().Single();
            Assert.Equal(OK, unpaid.Update());
            Assert.Empty(PosOrderS.GetListForNoPay(null, null, null, null));
        }

        [Fact]
        public void NewTillRegistersInTheDefaultStoreAndStartsOnceApproved()
        {
            TestDb.Open();
            Assert.Null(PosS.GetOrInsert("P01"));
            var store = new StoreS { Name = "总仓", IsDefault = true };
            Assert.Equal(OK, store.Insert());
            SysConfig.SysConfigParams.PosShenHe = true;

            var pos = PosS.GetOrInsert("P01");
            Assert.Equal(PosS.EnumEnable.需审核, pos.Enable);
            Assert.Equal(store.Id, pos.StoreSId);
            // Approved in the work area's list of machines.
            Assert.Equal(OK, PosS.GetList(PosS.EnumEnable.需审核).Single().UpdateTo(PosS.EnumEnable.普通));
            var started = PosS.GetOrInsert("P01");
            Assert.Equal(pos.Id, started.Id);
            Assert.Equal(PosS.EnumEnable.普通, started.Enable);

            SysConfig.SysConfigParams.PosShenHe = false;
            Assert.Equal(PosS.EnumEnable.普通, PosS.GetOrInsert("P02").Enable);
        }

        [Fact]
        public void ReturnTakesOffTheMemberPointsOfItsSale()
        {
            TestDb.Open();
            var vipType = new UniqueS(UniqueS.EnumFlag.会员分类) { Name = "金卡", BoolValue = true };
            Assert.Equal(OK, vipType.Insert());
            var member = new CorS { Name = "会员", GroupSId = GroupS.GetList(GroupS.EnumFlag.客商分类, null).First().Id, VipUsed = true, VipNO = "V1", VipUniqueSId = vipType.Id, VipDateEnd = DateTime.Now.AddYears(1) };
            Assert.Equal(OK, member.Insert());
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var product = new ProductS { Name = "扳手", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售, IsScore = true };
            Assert.Equal(OK, product.Insert());
            var store = new StoreS { Name = "门店仓" };
            Assert.Equal(OK, store.Insert());

            var sale = Order(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 2, 5);
            sale.CorSId = member.Id;
            Assert.Equal(OK, sale.Insert());
            Assert.Equal(10, CorS.GetObject(member.Id).VipRemainIntegral);
            var back = Order(PosOrderS.EnumFlag.POS退货单, store.Id, product.Id, 1, 5);
            back.CorSId = member.Id;
            Assert.Equal(OK, back.Insert());
            Assert.Equal(5, CorS.GetObject(member.Id).VipRemainIntegral);

            // The same return uploaded from an offline till.
            var row = SQLdata.GetDataRows("select * from PosOrderS where Id=@p0", new object[] { back.Id }).Cast<System.Data.DataRow>().Single();
            SQLdata.ExecuteNonQuery("delete from PosOrderS where Id=@p0", new object[] { back.Id });
            Assert.Equal(OK, PosOrderS.RowToClass(row, true).InsertOffLine());
            Assert.Equal(0, CorS.GetObject(member.Id).VipRemainIntegral);
        }

        [Fact]
        public void ShiftHandoverIsWrittenOnceAsFinished()
        {
            TestDb.Open();
            var shift = new PosShiftS(1) { EndMoney = 300, EndDateTime = DateTime.Now };
            Assert.Equal(OK, shift.Update());
            shift.EndMoney = 250;
            Assert.Equal(OK, shift.Update());
            var row = SQLdata.GetDataRows("select * from PosShiftS where EndDateTime not like ''", new object[0]).Cast<System.Data.DataRow>().Single();
            Assert.Equal(250, (double)row["EndMoney"]);
            Assert.Equal(1L, (long)row["UserSId"]);
        }
    }
}
