/*
 * Follows a store's stock request through approval into a distribution order, and on to the issue
 * that approving the distribution order creates. The request and the distribution order are both
 * PosRequestS, told apart by Flag and linked by RelatedOrderNO.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// The data-layer paths behind PosUtility's QingHuoDan: a 请货单 and the 配送单 made from it.
    /// </summary>
    public class PosUtilityTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        [Fact]
        public void DistributionOrderFromARequestTakesItOffTheListAndItsApprovalMakesAnIssue()
        {
            TestDb.Open();
            StoreS store;
            TestDb.Product(out store);
            var request = new PosRequestS(PosRequestS.EnumFlag.请货单) { ShopFlag = store.ShopFlag };
            var line = ProductS.GetListForPos(store.Id, "商品").Single();
            // _TempQuantity carries the requested amount, 3, on the listed product line.
            line._TempQuantity = 3;
            request.ProductSList.Add(line);
            Assert.Equal(OK, request.Insert());
            Assert.Equal(OK, request.ShenHe());

            request = PosRequestS.GetList(PosRequestS.EnumFlag.请货单, null, PosRequestS.EnumEnable.已审核).Single();
            // The distribution order reuses the request's line list, so its quantities are those
            // of the approved request.
            var order = new PosRequestS(PosRequestS.EnumFlag.配送单) { RelatedOrderNO = request.OrderNO, ShopFlag = request.ShopFlag, ProductSList = request.ProductSList };
            Assert.Equal(OK, order.Insert());
            // Saving a distribution order against a request removes that request from the approved
            // list.
            Assert.Empty(PosRequestS.GetList(PosRequestS.EnumFlag.请货单, null, PosRequestS.EnumEnable.已审核));

            var saved = PosRequestS.GetList(PosRequestS.EnumFlag.配送单, null, PosRequestS.EnumEnable.未审核, PosRequestS.EnumEnable.已审核).Single();
            Assert.Equal(3, saved.ProductSList.Single()._TempQuantity);
            Assert.Equal(OK, saved.ShenHe());
            // The issue is found by the distribution order's number in RelatedOrderNO. The
            // expected flag is boxed as a long to match the scalar's type.
            Assert.Equal((long)StoreOrderS.EnumFlag.出库单, SQLdata.ExecuteScalar("select Flag from StoreOrderS where RelatedOrderNO=@p0", new object[] { saved.OrderNO }));
        }
    }
}
