using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class PosPayServiceTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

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
            Assert.Equal(OK, service.Update((int)AfterSaleServiceS.EnumEnable.维护完工));

            var done = AfterSaleServiceS.GetList(null, null, null, new[] { AfterSaleServiceS.EnumEnable.维护完工 }).Single();
            Assert.Equal(100, done.FuWuFei + done.JiaoTongFei);
            var pay = PayS.GetObjectByRelatedOrderNO(service.OrderNO);
            Assert.Equal(PayS.EnumFlag.收款单, pay.Flag);
            Assert.Equal(PayS.EnumEnable.评估, pay.Enable);
            Assert.Equal(100, pay.Money);
        }

        [Fact]
        public void VoidedServiceCannotBeEditedAndNeedsFaultText()
        {
            TestDb.Open();
            Assert.Equal(DataTableS.EnumDatabaseStatus.故障描述不能为空, new AfterSaleServiceS { CorSId = DbDefine.posUserId }.Insert());
            var service = new AfterSaleServiceS { CorSId = DbDefine.posUserId, GuZhangMiaoShu = "花屏" };
            Assert.Equal(OK, service.Insert());
            Assert.Equal(OK, service.ZuoFei());
            Assert.Equal(DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改, service.Update());
        }

        [Fact]
        public void CouponPastItsEndIsVoided()
        {
            TestDb.Open();
            var old = new CouponsS { Name = "旧券", Money = 10, StartDateTime = DateTime.Today.AddDays(-10), EndDateTime = DateTime.Today.AddDays(-1) };
            Assert.Equal(OK, old.Insert("Q0001", "Q0003"));
            var current = new CouponsS { Name = "新券", Money = 5, EndDateTime = DateTime.Today.AddDays(5) };
            Assert.Equal(OK, current.Insert("R01", ""));
            Assert.Equal(4, CouponsS.GetList(null, null, CouponsS.EnumEnable.可用).Count);

            new CouponsS().ZuoFei(DateTime.Now);

            Assert.Equal(new[] { "R01" }, CouponsS.GetList(null, null, CouponsS.EnumEnable.可用).Select(c => c.OrderNO));
            Assert.Equal(3, CouponsS.GetList(null, null, CouponsS.EnumEnable.作废).Count);
        }

        [Fact]
        public void FinishedRepairCannotBeEditedOrDeleted()
        {
            TestDb.Open();
            var repair = new RepairS(true) { CorSId = DbDefine.posUserId, Money = 30 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, repair.Insert());
            repair.ProductInRepairSList.Add(new ProductSInRepairS { ProductSId = 1, SN = "SN1" });
            Assert.Equal(OK, repair.Insert());
            Assert.Equal(OK, repair.ShenHe());

            Assert.Equal(RepairS.EnumEnable.客户坏件取回, repair.Enable);
            Assert.Equal(PayS.EnumFlag.收款单, PayS.GetObjectByRelatedOrderNO(repair.OrderNO).Flag);
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, repair.Update());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, repair.ZuoFei());
            var back = RepairS.GetList(null, null, new[] { RepairS.EnumEnable.客户坏件取回 }).Single();
            Assert.Equal("SN1", back.ProductInRepairSList.Single().SN);
        }

        [Fact]
        public void EffectiveMaintenanceContractCannotBeEdited()
        {
            TestDb.Open();
            var contract = new WeiBaoS { OrderNO = "WB-01", CorSId = DbDefine.posUserId, OperaterId = 1, UniqueSId = 1, Money = 500 };
            contract.ProductInWeiBaoSList.Add(new ProductSInWeiBaoS { Name = "服务器", Quantity = 1 });
            Assert.Equal(OK, contract.Insert());
            Assert.Equal(500, PayS.GetObjectByRelatedOrderNO("WB-01").Money);
            Assert.Equal("WB-01", WeiBaoS.IsWeiBaoNow(DbDefine.posUserId).OrderNO);

            contract.Enable = WeiBaoS.EnumEnable.合同生效;
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, contract.Update());
            contract.Enable = WeiBaoS.EnumEnable.评估;
            contract.EndDateTime = contract.StartDateTime;
            Assert.Equal(DataTableS.EnumDatabaseStatus.结束日期不能小于等于开始日期, contract.Update());
        }

        [Fact]
        public void OtherExpenseIsBookedFromItsLinesAndApprovedPaymentCannotBeVoided()
        {
            TestDb.Open();
            var bill = new PayS(PayS.EnumFlag.其它费用支出单);
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, bill.Insert());
            bill._PayDetail.Add(new DetailInPayS { Name = "水电", Money = 30 });
            bill._PayDetail.Add(new DetailInPayS { Name = "网费", Money = 20 });
            Assert.Equal(DataTableS.EnumDatabaseStatus.支付方式验证失败, bill.Insert());
            bill.BankId = DbDefine.cashBankId;
            Assert.Equal(OK, bill.Insert());

            Assert.Equal(-50, TestDb.Cash());
            var saved = PayS.GetList(null, null, PayS.EnumFlag.其它费用支出单, null).Cast<PayS>().Single();
            Assert.Equal(PayS.EnumEnable.审核, saved.Enable);
            Assert.Equal(2, saved._PayDetail.Count);
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, saved.ZuoFei());
        }

        [Fact]
        public void BankTransferMovesBalancesAndRefusesSameAccount()
        {
            TestDb.Open();
            var bank = new UniqueS(UniqueS.EnumFlag.支付方式) { Name = "工商银行" };
            Assert.Equal(OK, bank.Insert());
            var same = new BankMoneyS();
            same._DetailText.Add(new BankMoneyS.DetailTextClass { BankIdIn = bank.Id, BankIdOut = bank.Id, Money = 1 });
            Assert.Equal(DataTableS.EnumDatabaseStatus.转出银行与转入银行不可相同, same.Insert());

            var deposit = new BankMoneyS();
            deposit._DetailText.Add(new BankMoneyS.DetailTextClass { Name = "存现", BankIdIn = bank.Id, BankIdOut = DbDefine.cashBankId, Money = 200 });
            Assert.Equal(OK, deposit.Insert());
            Assert.Equal(-200, TestDb.Cash());
            var saved = BankMoneyS.GetList(null, null).Single();
            Assert.Equal("工商银行", saved._DetailText.Single()._BankNameIn);
        }
    }
}
