/*
 * These xUnit tests open the test database and drive after-sale service tickets, repair orders and
 * WeiBaoS contracts through insert, status updates, approval (ShenHe) and voiding (ZuoFei). They
 * check the status code each call returns, the records GetList then finds, and the PayS receipt
 * linked to each order number. The Single and Null assertions assume that TestDb.Open starts each
 * test without records left by other tests.
 */
using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class AfterSaleServiceSTests
    {
        /// <summary>
        /// Every successful Insert, Update, ShenHe and ZuoFei call is compared against this success
        /// status.
        /// </summary>
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        /// <summary>
        /// Inserts a contract worth 300 with one product line and fails the test if the insert does
        /// not succeed. Both contract tests then find a receipt under the same order number; the
        /// last test checks that its Money is 300.
        /// </summary>
        private static WeiBaoS Contract(string no)
        {
            var contract = new WeiBaoS { OrderNO = no, CorSId = DbDefine.posUserId, OperaterId = 1, UniqueSId = 1, Money = 300 };
            contract.ProductInWeiBaoSList.Add(new ProductSInWeiBaoS { Name = "打印机", Quantity = 1 });
            Assert.Equal(OK, contract.Insert());
            return contract;
        }

        [Fact]
        public void AfterSaleServiceMovesToCompletionAndIsCharged()
        {
            TestDb.Open();
            var service = new AfterSaleServiceS { CorSId = DbDefine.posUserId, GuZhangMiaoShu = "无法开机" };
            Assert.Equal(OK, service.Insert());
            Assert.Equal(OK, service.Update((int)AfterSaleServiceS.EnumEnable.售后派单));
            Assert.Single(AfterSaleServiceS.GetList(null, new[] { (int)AfterSaleServiceS.EnumEnable.售后派单 }));

            service.WanChengDateTime = DateTime.Now;
            service.FuWuFei = 80;
            service.JiaoTongFei = 20;
            // The fees are set before the status change, so the completed record and its receipt
            // carry 80 + 20 = 100.
            Assert.Equal(OK, service.Update((int)AfterSaleServiceS.EnumEnable.维护完工));

            var done = AfterSaleServiceS.GetList(null, null, null, new[] { AfterSaleServiceS.EnumEnable.维护完工 }).Single();
            Assert.Equal(100, done.FuWuFei + done.JiaoTongFei);
            var pay = PayS.GetObjectByRelatedOrderNO(service.OrderNO);
            Assert.Equal(PayS.EnumFlag.收款单, pay.Flag);
            Assert.Equal(PayS.EnumEnable.评估, pay.Enable);
            // Completing the service creates a receipt (收款单) still in the 评估 state, worth the two
            // fees together.
            Assert.Equal(100, pay.Money);
        }

        [Fact]
        public void VoidedServiceCannotBeEditedAndNeedsFaultText()
        {
            TestDb.Open();
            // An insert with no GuZhangMiaoShu text is refused with the fault-description status
            // instead of OK.
            Assert.Equal(DataTableS.EnumDatabaseStatus.故障描述不能为空, new AfterSaleServiceS { CorSId = DbDefine.posUserId }.Insert());
            var service = new AfterSaleServiceS { CorSId = DbDefine.posUserId, GuZhangMiaoShu = "花屏" };
            Assert.Equal(OK, service.Insert());
            Assert.Equal(OK, service.ZuoFei());
            Assert.Equal(DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改, service.Update());
        }

        [Fact]
        public void FinishedRepairCannotBeEditedOrDeleted()
        {
            TestDb.Open();
            var repair = new RepairS(true) { CorSId = DbDefine.posUserId, Money = 30 };
            // A repair with no product lines is refused. After one line is added, the same object
            // inserts with OK.
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, repair.Insert());
            repair.ProductInRepairSList.Add(new ProductSInRepairS { ProductSId = 1, SN = "SN1" });
            Assert.Equal(OK, repair.Insert());
            // After ShenHe the repair is in 客户坏件取回 and has a receipt, so both editing and voiding
            // are refused as already booked.
            Assert.Equal(OK, repair.ShenHe());

            Assert.Equal(RepairS.EnumEnable.客户坏件取回, repair.Enable);
            Assert.Equal(PayS.EnumFlag.收款单, PayS.GetObjectByRelatedOrderNO(repair.OrderNO).Flag);
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, repair.Update());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, repair.ZuoFei());
            var back = RepairS.GetList(null, null, new[] { RepairS.EnumEnable.客户坏件取回 }).Single();
            Assert.Equal("SN1", back.ProductInRepairSList.Single().SN);
        }

        [Fact]
        public void AssessedContractIsEditedThenTerminatedWithItsDraftReceipt()
        {
            TestDb.Open();
            var contract = Contract("WB-02");
            var end = contract.EndDateTime;
            // An end date equal to the start date is refused. Restoring the old end date lets the
            // added product line save with OK.
            contract.EndDateTime = contract.StartDateTime;
            Assert.Equal(DataTableS.EnumDatabaseStatus.结束日期不能小于等于开始日期, contract.Update());
            contract.EndDateTime = end;
            contract.ProductInWeiBaoSList.Add(new ProductSInWeiBaoS { Name = "交换机", Quantity = 2 });
            Assert.Equal(OK, contract.Update());
            Assert.Equal(new[] { "打印机", "交换机" }, WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中).Single().ProductInWeiBaoSList.Select(p => p.Name));

            // Voiding while the receipt is still a draft deletes that receipt and marks the
            // contract 合同终止. IsWeiBaoNow then finds no contract for the customer.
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
            Assert.Equal(300, pay.Money);
            pay.RealMoney = pay.Money;
            // RealMoney is set to Money (300) before ShenHe(false) approves the receipt; the
            // approval makes the contract 合同生效.
            Assert.Equal(OK, pay.ShenHe(false));

            var effective = WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中).Single();
            Assert.Equal(WeiBaoS.EnumEnable.合同生效, effective.Enable);
            effective.Money = 800;
            // Once the receipt is approved, a changed amount is not saved with OK.
            Assert.NotEqual(OK, effective.Update());
            // Another insert reusing the order number WB-03 is refused as a duplicate.
            Assert.Equal(DataTableS.EnumDatabaseStatus.编号已存在或为空, new WeiBaoS { OrderNO = "WB-03", CorSId = DbDefine.posUserId, OperaterId = 1, UniqueSId = 1 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, contract.ZuoFei());
            // The effective contract is the one IsWeiBaoNow returns for the customer.
            Assert.Equal("WB-03", WeiBaoS.IsWeiBaoNow(DbDefine.posUserId).OrderNO);
        }
    }
}
