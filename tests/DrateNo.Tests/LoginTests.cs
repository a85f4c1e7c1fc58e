using System.Linq;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// DrateNo's start: WorkArea.Init → LoginUtility.ShowLoginWindowSuccess → LoginWindow.UserLogin, the part without WPF.
    /// </summary>
    public class LoginTests
    {
        /// <summary>LoginWindow.UserLogin's check over the list InitSqlData loads.</summary>
        private static UserS Login(string name, string pwd)
        {
            UserS user = UserS.GetLoginUserForDrateNo().FirstOrDefault(f => f.UserNO == name);
            return user == null || user.Password != pwd ? null : user;
        }

        [Fact]
        public void StoppedUserAndPosCashierCannotLogInToTheWorkArea()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First().Id;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "张三", GroupSId = group, UserNO = "001", Password = "123", Flag = UserS.EnumFlag.系统管理用户 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "李四", GroupSId = group, UserNO = "002", Password = "123", Flag = UserS.EnumFlag.系统管理用户, Enable = UserS.EnumEnable.否 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "王五", GroupSId = group, UserNO = "003", Password = "123", Flag = UserS.EnumFlag.POS操作员 }.Insert());

            Assert.Equal("张三", Login("001", "123").Name);
            Assert.Null(Login("002", "123"));   // 停用
            Assert.Null(Login("003", "123"));   // POS 收银员只登录 POS
        }
    }
}
