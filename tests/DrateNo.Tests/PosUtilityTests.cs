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
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            Assert.Equal(OK, new ProductS { Name = "扳手", GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First().Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售 }.Insert());
            var store = new StoreS { Name = "门店仓", ShopFlag = "MD01" };
            Assert.Equal(OK, store.Insert());
            var request = new PosRequestS(PosRequestS.EnumFlag.请货单) { ShopFlag = store.ShopFlag };
            var line = ProductS.GetListForPos(store.Id, "扳手").Single();
            line._TempQuantity = 3;
            request.ProductSList.Add(line);
            Assert.Equal(OK, request.Insert());
            Assert.Equal(OK, request.ShenHe());

            request = PosRequestS.GetList(PosRequestS.EnumFlag.请货单, null, PosRequestS.EnumEnable.已审核).Single();
            var order = new PosRequestS(PosRequestS.EnumFlag.配送单) { RelatedOrderNO = request.OrderNO, ShopFlag = request.ShopFlag, ProductSList = request.ProductSList };
            Assert.Equal(OK, order.Insert());
            Assert.Empty(PosRequestS.GetList(PosRequestS.EnumFlag.请货单, null, PosRequestS.EnumEnable.已审核));

            var saved = PosRequestS.GetList(PosRequestS.EnumFlag.配送单, null, PosRequestS.EnumEnable.未审核, PosRequestS.EnumEnable.已审核).Single();
            Assert.Equal(3, saved.ProductSList.Single()._TempQuantity);
            Assert.Equal(OK, saved.ShenHe());
            Assert.Equal((long)StoreOrderS.EnumFlag.出库单, SQLdata.ExecuteScalar("select Flag from StoreOrderS where RelatedOrderNO=@p0", new object[] { saved.OrderNO }));
        }
    }
}
