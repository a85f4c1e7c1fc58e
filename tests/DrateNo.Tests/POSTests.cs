/*
 * Drives the point-of-sale data paths against a fresh database opened by TestDb.Open at the start
 * of each test. The tests cover a sale on account with a gift line followed by a return, till
 * registration with and without approval, member points taken back by a return booked online and
 * again offline, and a shift handover saved twice. Each test builds its own store and product
 * through TestDb helpers and checks results by reading back through list methods or raw SQL. The
 * static SysConfig flags are the only state a test sets outside the database.
 */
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

        [Fact]
        public void SaleWithGiftThenReturnSlipBooksStockCashAndGift()
        {
            TestDb.Open();
            StoreS store;
            var product = TestDb.Product(out store);
            double cash = TestDb.Cash();

            var sale = new PosOrderS(PosOrderS.EnumFlag.POS销售单) { StoreSId = store.Id, PosNO = "P01", IsPay = false, ZengSongUserSId = 1 };
            sale.ProductSList.Add(TestDb.Line(product.Id, 3, 4));
            sale.ZengSongList.Add(new ProductSInZengSongS { ProductSId = product.Id, Quantity = 1 });
            Assert.Equal(OK, sale.Insert());
            // The gift row takes its UserSId from ZengSongUserSId (1) and is tied to the sale by
            // RelatedOrderNO. ExecuteScalar returns a boxed value, so the cast succeeds only if
            // the column comes back as a long.
            Assert.Equal(1L, (long)SQLdata.ExecuteScalar("select UserSId from ProductSInZengSongS where RelatedOrderNO=@p0 and ProductSId=@p1", new object[] { sale.OrderNO, product.Id }));

            TestDb.PosOrder(PosOrderS.EnumFlag.POS退货单, store.Id, product.Id, 1, 4);
            // The expected −2 is the 3 sold minus the 1 returned, with no stock booked into the
            // store beforehand.
            Assert.Equal(-2, ProductSInStoreS.GetQuantity(product.Id, new[] { store.Id }));
            // Cash is read before and after: the sale line is 3 at 4, adding 12, and the return of
            // 1 at 4 takes 4 back.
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
            // With no store yet there is nowhere to register the till, so GetOrInsert gives null
            // instead of a row.
            Assert.Null(PosS.GetOrInsert("P01"));
            var store = new StoreS { Name = "总仓", IsDefault = true };
            Assert.Equal(OK, store.Insert());
            // GetOrInsert reads this static flag to choose a new till's starting state, so it must
            // be set before the call that creates the till.
            SysConfig.SysConfigParams.PosShenHe = true;

            var pos = PosS.GetOrInsert("P01");
            Assert.Equal(PosS.EnumEnable.需审核, pos.Enable);
            Assert.Equal(store.Id, pos.StoreSId);
            // Approved in the work area's list of machines.
            Assert.Equal(OK, PosS.GetList(PosS.EnumEnable.需审核).Single().UpdateTo(PosS.EnumEnable.普通));
            var started = PosS.GetOrInsert("P01");
            // A second call for the same till name finds the existing row rather than inserting
            // another, so the Id matches.
            Assert.Equal(pos.Id, started.Id);
            Assert.Equal(PosS.EnumEnable.普通, started.Enable);

            SysConfig.SysConfigParams.PosShenHe = false;
            Assert.Equal(PosS.EnumEnable.普通, PosS.GetOrInsert("P02").Enable);
        }

        [Fact]
        public void ReturnTakesOffTheMemberPointsOfItsSale()
        {
            TestDb.Open();
            var member = TestDb.Member();
            StoreS store;
            var product = TestDb.Product(out store, true);

            TestDb.PosOrder(PosOrderS.EnumFlag.POS销售单, store.Id, product.Id, 2, 5, member.Id);
            // Two at 5 earns 10 points for the member passed to the sale.
            Assert.Equal(10, CorS.GetObject(member.Id).VipRemainIntegral);
            var back = TestDb.PosOrder(PosOrderS.EnumFlag.POS退货单, store.Id, product.Id, 1, 5, member.Id);
            Assert.Equal(5, CorS.GetObject(member.Id).VipRemainIntegral);

            // The same return uploaded from an offline till.
            var row = SQLdata.GetDataRows("select * from PosOrderS where Id=@p0", new object[] { back.Id }).Cast<System.Data.DataRow>().Single();
            // The row is deleted first so that only the uploaded copy remains. The 5 points taken
            // off by the first booking stay off, so the offline insert takes another 5 and leaves
            // 0.
            SQLdata.ExecuteNonQuery("delete from PosOrderS where Id=@p0", new object[] { back.Id });
            Assert.Equal(OK, PosOrderS.RowToClass(row, true).InsertOffLine());
            Assert.Equal(0, CorS.GetObject(member.Id).VipRemainIntegral);
        }

        [Fact]
        public void ShiftHandoverIsWrittenOnceAsFinished()
        {
            TestDb.Open();
            var shift = new PosShiftS(1) { EndMoney = 300, EndDateTime = DateTime.Now };
            // The first Update writes the handover. The second Update, after EndMoney changes,
            // must overwrite that same row.
            Assert.Equal(OK, shift.Update());
            shift.EndMoney = 250;
            Assert.Equal(OK, shift.Update());
            // Only rows with an end time are finished handovers; Single fails if the second Update
            // had added a row.
            var row = SQLdata.GetDataRows("select * from PosShiftS where EndDateTime not like ''", new object[0]).Cast<System.Data.DataRow>().Single();
            Assert.Equal(250, (double)row["EndMoney"]);
            Assert.Equal(1L, (long)row["UserSId"]);
        }
    }
}
