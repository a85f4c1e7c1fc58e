using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class DataCoreTests
    {
        [Fact]
        public void NewDatabaseHoldsStartUpRowsAndValues()
        {
            TestDb.Open();
            var groups = SQLdata.GetDataRows("select Name from GroupS", new object[0]).Cast<System.Data.DataRow>().Select(r => (string)r[0]).ToList();
            Assert.Equal(new[] { "管理员组", "收银员组", "未命名客商分类", "零售客户", "未命名商品分类" }, groups);
            var admin = (long)SQLdata.ExecuteScalar("select Id from GroupS where Name=@p0", new object[] { "管理员组" });
            Assert.Equal(admin, (long)SQLdata.ExecuteScalar("select GroupSId from UserS where UserNO=@p0", new object[] { "root" }));
            Assert.Equal((long)SQLdata.ExecuteScalar("select Id from CorS where Code='000001'"), DbDefine.posUserId);
            Assert.Equal((long)SQLdata.ExecuteScalar("select Id from UniqueS where Flag=5 and Name='现金'"), DbDefine.cashBankId);
            Assert.Null(DbDefine.JieZhuan);
            Assert.Null(DbDefine.JieZhuanStart);
            Assert.Equal("华皓商业管理系统 - （社区版）", DbDefine.SystemName);
        }

        [Fact]
        public void OpeningThePeriodIsReadBackOnTheNextStart()
        {
            TestDb.Open();
            var jz = new JieZhuanS { OrderDateTime = new DateTime(2024, 3, 1) };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, jz.Insert());
            Assert.Equal(new DateTime(2024, 3, 1), DbDefine.JieZhuan);

            // Start again on the same file: no second set of default rows, the period is read back.
            SQLdata.SqlConfig = new SQLdata.SqlString(DataType.SQLITE, "", DbDefine.dbFile, 0, "", "", 0, 0);
            Assert.Equal(1L, (long)SQLdata.ExecuteScalar("select count(*) from UserS"));
            Assert.Equal(new DateTime(2024, 3, 1), DbDefine.JieZhuan);
            Assert.Equal(new DateTime(2024, 3, 1), DbDefine.JieZhuanStart.OrderDateTime);
        }

        [Fact]
        public void MergePointsEveryReferenceAtTheSecondRecord()
        {
            TestDb.Open();
            var from = (long)SQLdata.ExecuteScalar("select Id from GroupS where Name=@p0", new object[] { "零售客户" });
            var to = (long)SQLdata.ExecuteScalar("select Id from GroupS where Name=@p0", new object[] { "未命名客商分类" });
            new ELLADOR.Data.Utility().MergeProperty("GroupSId", from, to);
            Assert.Equal(to, (long)SQLdata.ExecuteScalar("select GroupSId from CorS where Code='000001'"));
            Assert.Equal(0L, (long)SQLdata.ExecuteScalar("select count(*) from CorS where GroupSId=@p0", new object[] { from }));
        }
    }
}
