/*
 * Tests that a freight record books a matching payment. Insert creates a payment of 50, found
 * through the record's _FullOrderNO. While that payment is not yet audited, Update changes it to
 * 80. Once it is audited, a later edit leaves the payment alone and books a receipt for the same
 * CorSId instead.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class WuLiuSTests
    {
        /// <summary>A freight charge books its payment; editing it rebooks a draft payment, and refunds what was paid once approved.</summary>
        [Fact]
        public void FreightBooksItsPaymentAndEditingRebooksOrRefundsIt()
        {
            TestDb.Open();
            var w = new WuLiuS { Flag = WuLiuS._EnumFlag.仓库物流跟踪, CorSId = DbDefine.posUserId, OrderNO = "SF001", RelatedOrderNO = "PF1", Money = 50 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, w.Insert());
            Assert.Equal(50, PayS.GetObjectByRelatedOrderNO(w._FullOrderNO).Money);

            w.Money = 80;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, w.Update());
            Assert.Equal(80, WuLiuS.GetObjectByRelatedOrderNO("PF1").Money);
            var paid = PayS.GetList(null, null, PayS.EnumFlag.付款单, null).Cast<PayS>().Single();
            Assert.Equal(80, paid.Money);

            paid.RealMoney = paid.Money;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, paid.ShenHe(false));
            w.Money = 100;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, w.Update());
            // After the change to 100, the CorSId's bill holds a single 收款单 of 80, the amount
            // already paid.
            Assert.Equal(80, PayS.GetBill(DbDefine.posUserId, PayS.EnumFlag.收款单).Single().Money);
        }
    }
}
