/*
 * Tests the lookup values (UniqueS) as the lookup editor and the work area use them. Values are
 * inserted and edited, and voiding works for a new payment way but is refused for the cash
 * account. The list is read a page at a time when SQLdata.Paging is on, and in full when it is
 * off.
 */
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;
using S = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus;

namespace DrateNo.Tests
{
    /// <summary>
    /// UniqueS.MainWindow (lookup-value editor) saves, and the work area's lookup lists.
    /// </summary>
    public class UniqueSTests
    {
        [Fact]
        public void LookupValueEditIsSaved()
        {
            TestDb.Open();
            var brand = new UniqueS(UniqueS.EnumFlag.品牌) { Name = "甲" };
            Assert.Equal(S.操作成功, brand.Insert());
            // The single brand is read back through the filtered list, then edited and saved.
            var edit = UniqueS.GetList(UniqueS.EnumFlag.品牌, UniqueS.EnumEnable.普通).Single();
            edit.Name = "乙";
            Assert.Equal(S.操作成功, edit.Update());
            // The unfiltered read returns the renamed value, not a copy.
            Assert.Equal("乙", UniqueS.GetList(UniqueS.EnumFlag.品牌).Single().Name);
        }

        [Fact]
        public void CashAccountCannotBeVoided()
        {
            TestDb.Open();
            // A fresh database already has the cash account, under DbDefine.cashBankId.
            var cash = UniqueS.GetList(UniqueS.EnumFlag.支付方式).Single(f => f.Id == DbDefine.cashBankId);
            Assert.Equal(S.操作失败, cash.ZuoFei());
            var bank = new UniqueS(UniqueS.EnumFlag.支付方式) { Name = "建设银行" };
            bank.Insert();
            Assert.Equal(S.操作成功, bank.ZuoFei());
            // The voided bank drops out of the 普通 list, which leaves only the cash account.
            Assert.Equal(new[] { cash.Id }, UniqueS.GetList(UniqueS.EnumFlag.支付方式, UniqueS.EnumEnable.普通).Select(f => f.Id));
        }

        /// <summary>WorkArea.BeginBindData pages its list (GroupDataCount rows from _Temp_uint); a form's combo reads all.</summary>
        [Fact]
        public void WorkAreaListReadsOnePageAndOtherReadsAll()
        {
            TestDb.Open();
            for (int i = 0; i < 6; i++)
                Assert.Equal(S.操作成功, new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "U" + i }.Insert());
            // Page size of 2 rows.
            SysConfig.SysConfigParams.GroupDataCount = 2;
            try
            {
                // The finally block turns Paging off again, so the count at the end reads every
                // row.
                SQLdata.Paging = true;
                var first = UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通).Select(f => f.Name);
                // With an offset of 2 and a page size of 2, the read returns rows 2 and 3, U2 and
                // U3.
                SysConfig.SysConfigParams._Temp_uint = 2;
                var second = UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通).Select(f => f.Name);
                Assert.Equal(new[] { "U0", "U1" }, first);
                Assert.Equal(new[] { "U2", "U3" }, second);
            }
            finally { SQLdata.Paging = false; }
            Assert.Equal(6, UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通).Count);
        }
    }
}
