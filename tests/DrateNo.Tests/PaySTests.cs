/*
 * Exercises receipts, payments and bank movements. The tests settle receivables against a
 * customer's advance balance, register an invoice on a receipt, book an other-expense bill from
 * its lines, and move money between payment methods. Bills use the POS customer and cash bank from
 * DbDefine. The cash amounts asserted through TestDb.Cash assume the freshly opened database holds
 * no cash.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class PaySTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        /// <summary>
        /// Saves an unapproved 收款单 for the POS customer, paid into cash. The test fails at once if
        /// the insert is refused.
        /// </summary>
        private static PayS Receivable(double money)
        {
            var bill = new PayS(PayS.EnumFlag.收款单) { CorSId = DbDefine.posUserId, Money = money, BankId = DbDefine.cashBankId };
            Assert.Equal(OK, bill.Insert());
            return bill;
        }

        [Fact]
        public void SettlingReceivablesUsesTheAdvanceBalanceFirst()
        {
            TestDb.Open();
            Receivable(100);
            Receivable(40);
            // The advance balance is written straight into CorS.Money without any bill, so 30 is
            // on hand before settling.
            SQLdata.ExecuteNonQuery("update CorS set Money=@p0 where Id=@p1", new object[] { 30.0, DbDefine.posUserId });

            var open = PayS.GetBill(CorSId: DbDefine.posUserId, Flags: PayS.EnumFlag.收款单);
            Assert.Equal(2, open.Count);
            Assert.Empty(PayS.GetBill(CorSId: DbDefine.posUserId, Flags: PayS.EnumFlag.付款单));

            var first = open.Single(p => p.Money == 100);
            first.RealMoney = first.Money;
            Assert.Equal(OK, first.ShenHe(true));
            // With 100 owed and 30 already advanced, 70 reaches cash and the advance is used up to
            // 0.
            Assert.Equal(70, TestDb.Cash());
            Assert.Equal(0, CorS.GetMoney(DbDefine.posUserId));

            // The list is read again after the first approval, so only the 40 bill is still open.
            var second = PayS.GetBill(CorSId: DbDefine.posUserId, Flags: PayS.EnumFlag.收款单).Single();
            second.RealMoney = 35;
            // Approving 35 of 40 with false adds 35 to cash (70 + 35 = 105). The bill still
            // closes, as the empty list below shows.
            Assert.Equal(OK, second.ShenHe(false));
            Assert.Equal(105, TestDb.Cash());
            Assert.Empty(PayS.GetBill(CorSId: DbDefine.posUserId, Flags: PayS.EnumFlag.收款单));
        }

        [Fact]
        public void RegisteredInvoiceLeavesTheOpenInvoiceList()
        {
            TestDb.Open();
            var bill = new PayS(PayS.EnumFlag.收款单) { CorSId = DbDefine.posUserId, Money = 10, UseInvoice = true };
            Assert.Equal(OK, bill.Insert());
            // false selects bills that ask for an invoice but have no invoice number registered
            // yet.
            var open = PayS.GetListAboutInvoice(null, null, PayS.EnumFlag.收款单, false).Cast<PayS>().Single();

            open.UseInvoice = true;
            open.Invoice = "FP-001";
            // UpdateInvoice stores the number, which moves the bill to the list read with true.
            Assert.Equal(OK, open.UpdateInvoice());
            Assert.Empty(PayS.GetListAboutInvoice(null, null, PayS.EnumFlag.收款单, false));
            Assert.Equal("FP-001", PayS.GetListAboutInvoice(null, null, PayS.EnumFlag.收款单, true).Cast<PayS>().Single().Invoice);
        }

        [Fact]
        public void OtherExpenseIsBookedFromItsLinesAndApprovedPaymentCannotBeVoided()
        {
            TestDb.Open();
            var bill = new PayS(PayS.EnumFlag.其它费用支出单);
            // An empty line list is reported first; the missing payment method only shows once
            // lines exist.
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, bill.Insert());
            bill._PayDetail.Add(new DetailInPayS { Name = "水电", Money = 30 });
            bill._PayDetail.Add(new DetailInPayS { Name = "网费", Money = 20 });
            Assert.Equal(DataTableS.EnumDatabaseStatus.支付方式验证失败, bill.Insert());
            bill.BankId = DbDefine.cashBankId;
            Assert.Equal(OK, bill.Insert());

            // The lines, 30 and 20, come out of cash as 50 on save, with no separate approval
            // step.
            Assert.Equal(-50, TestDb.Cash());
            var saved = PayS.GetList(null, null, PayS.EnumFlag.其它费用支出单, null).Cast<PayS>().Single();
            Assert.Equal(PayS.EnumEnable.审核, saved.Enable);
            Assert.Equal(2, saved._PayDetail.Count);
            // The bill is already approved on save, so voiding it is refused as posted.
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
            // A line with the same account on both sides is refused before anything is booked.
            Assert.Equal(DataTableS.EnumDatabaseStatus.转出银行与转入银行不可相同, same.Insert());

            var deposit = new BankMoneyS();
            deposit._DetailText.Add(new BankMoneyS.DetailTextClass { Name = "存现", BankIdIn = bank.Id, BankIdOut = DbDefine.cashBankId, Money = 200 });
            Assert.Equal(OK, deposit.Insert());
            // Depositing 200 from cash into the bank takes 200 off cash.
            Assert.Equal(-200, TestDb.Cash());
            var saved = BankMoneyS.GetList(null, null).Single();
            // The bank name is filled in on read from the line's BankIdIn.
            Assert.Equal("工商银行", saved._DetailText.Single()._BankNameIn);
        }
    }
}
