using System.Linq;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// DrateNo's start: WorkArea.Init → LoginUtility.ShowLoginWindowSuccess → LoginWindow.UserLogin, the part without WPF;
    /// and DataExchange's LoginUtility.MiniLogin.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void StoppedUserAndPosCashierAreNotListedForTheWorkAreaLogin()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First().Id;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "张三", GroupSId = group, UserNO = "001", Password = "123", Flag = UserS.EnumFlag.系统管理用户 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "李四", GroupSId = group, UserNO = "002", Password = "123", Flag = UserS.EnumFlag.系统管理用户, Enable = UserS.EnumEnable.否 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "王五", GroupSId = group, UserNO = "003", Password = "123", Flag = UserS.EnumFlag.POS操作员 }.Insert());

            // UserLogin looks the typed number up in this list and compares the typed password with the user's.
            var users = UserS.GetLoginUserForDrateNo();
            Assert.Equal(new[] { "root", "001" }, users.Select(f => f.UserNO));   // 停用 and POS 收银员 are not listed
            Assert.Equal(new[] { "", "123" }, users.Select(f => f.Password));    // root of a new database has an empty password
        }

        [Fact]
        public void MiniLoginFindsTheUserByNumberAndPassword()
        {
            TestDb.Open();
            Assert.Equal("root", UserS.GetObject("root", "").UserNO);
            Assert.Null(UserS.GetObject("root", "123"));
        }
    }
}
