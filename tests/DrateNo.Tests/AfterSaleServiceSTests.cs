using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class AfterSaleServiceSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        private static WeiBaoS Contract(string no)
        {
            var contract = new WeiBaoS { OrderNO = no, CorSId = DbDefine.posUserId, OperaterId = 1, UniqueSId = 1, Money = 300 };
            contract.ProductInWeiBaoSList.Add(new ProductSInWeiBaoS { Name = "打印机", Quantity = 1 });
            Assert.Equal(OK, contract.Insert());
            return contract;
        }

        [Fact]
        public void AssessedContractIsEditedThenTerminatedWithItsDraftReceipt()
        {
            TestDb.Open();
            var contract = Contract("WB-02");
            contract.ProductInWeiBaoSList.Add(new ProductSInWeiBaoS { Name = "交换机", Quantity = 2 });
            Assert.Equal(OK, contract.Update());
            Assert.Equal(new[] { "打印机", "交换机" }, WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中).Single().ProductInWeiBaoSList.Select(p => p.Name));

            Assert.Equal(OK, contract.ZuoFei());
            Assert.Null(PayS.GetObjectByRelatedOrderNO("WB-02"));
            Assert.Equal(WeiBaoS.EnumEnable.合同终止, WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中).Single().Enable);
            Assert.Null(WeiBaoS.IsWeiBaoNow(DbDefine.posUserId));
        }

        [Fact]
        public void ContractTakesEffectWhenItsReceiptIsApprovedAndIsThenLocked()
        {
            TestDb.Open();
            var contract = Contract("WB-03");
            var pay = PayS.GetObjectByRelatedOrderNO("WB-03");
            pay.RealMoney = pay.Money;
            Assert.Equal(OK, pay.ShenHe(false));

            var effective = WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中).Single();
            Assert.Equal(WeiBaoS.EnumEnable.合同生效, effective.Enable);
            effective.Money = 800;
            Assert.NotEqual(OK, effective.Update());
            Assert.Equal(DataTableS.EnumDatabaseStatus.编号已存在或为空, new WeiBaoS { OrderNO = "WB-03", CorSId = DbDefine.posUserId, OperaterId = 1, UniqueSId = 1 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, contract.ZuoFei());
            Assert.Equal("WB-03", WeiBaoS.IsWeiBaoNow(DbDefine.posUserId).OrderNO);
        }
    }
}
