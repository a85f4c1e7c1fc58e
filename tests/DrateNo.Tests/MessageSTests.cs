/*
 * Checks ScheduleS to-dos and MessageS messages with root logged in as UserS.LoginUser. A new
 * to-do is listed under the login user's Id, and an update to its flag and note is read back.
 * Auditing a purchase order and then voiding the StoreOrderS it produced leaves one message for
 * the auditor, sent by that user and naming the order number.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class MessageSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        /// <summary>ScheduleWindow 保存：新的一条插入，已有的一条改写标志与内容。</summary>
        [Fact]
        public void ToDoIsSavedInANewState()
        {
            TestDb.Open();
            // Both tests set LoginUser because to-dos and messages are listed by that user's Id.
            UserS.LoginUser = UserS.GetLoginUserForDrateNo().First(f => f.UserNO == "root");
            Assert.Equal(OK, new ScheduleS { Note = "回访客户" }.Insert());

            var item = ScheduleS.GetList(UserS.LoginUser.Id).Single();
            item.Flag = ScheduleS.EnumFlag.完成;
            item.Note = "已回访";
            Assert.Equal(OK, item.Update());

            var saved = ScheduleS.GetList(UserS.LoginUser.Id).Single();
            Assert.Equal(ScheduleS.EnumFlag.完成, saved.Flag);
            Assert.Equal("已回访", saved.Note);
        }

        /// <summary>作废采购审核生成的入库单：采购单退回草稿，审核人在消息中心收到一条消息。</summary>
        [Fact]
        public void VoidedStockOrderSendsMessageToAuditor()
        {
            TestDb.Open();
            UserS.LoginUser = UserS.GetLoginUserForDrateNo().First(f => f.UserNO == "root");
            StoreS store;
            var product = TestDb.Product(out store);
            var order = new PurchaseOrderS(PurchaseOrderS.EnumFlag.采购订单) { CorSId = DbDefine.posUserId, StoreSId = store.Id, AuditorUserSId = UserS.LoginUser.Id };
            var line = TestDb.Line(product.Id, 1, 2);
            order.ProductSList.Add(line);
            Assert.Equal(OK, order.Insert());
            Assert.Equal(OK, order.ShenHe());

            // The stock order's number is the purchase order's OrderNO with 0001 appended, as
            // created by the audit.
            Assert.Equal(OK, StoreOrderS.GetObject(order.OrderNO + "0001").ZuoFei());

            var message = MessageS.GetList(UserS.LoginUser.Id).Single();
            Assert.Equal(UserS.LoginUser.Id, message.Sender);
            Assert.Contains(order.OrderNO, message.Name);
        }
    }
}
