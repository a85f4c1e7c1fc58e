using System.Linq;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using Xunit;
using S = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus;

namespace DrateNo.Tests
{
    /// <summary>
    /// The data-layer calls of the settings plug-in (020 SysConfig), made as its windows make them.
    /// </summary>
    public class SysConfigTests
    {
        /// <summary>WindowUser saves a user, the rights are saved for it; the logins of DataExchange and ReportS find it by number and password.</summary>
        [Fact]
        public void UserAddedWithRightsAndReadBack()
        {
            TestDb.Open();
            // MainWindow lists the operator groups; WindowUser picks one of them (UCGroupS, Operator groups)
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First();
            var user = new UserS { GroupSId = group.Id, UserNO = "u01", Password = "pw", Name = "张三", Flag = UserS.EnumFlag.系统管理用户, Enable = UserS.EnumEnable.启用 };
            Assert.Equal(S.操作成功, user.Insert());

            // MainWindow.ChangeOperatorGroup, then SaveOperatorAuthority with the keys UCauthority holds
            var row = UserS.GetList(group.Id).Single(u => u.UserNO == "u01");
            row.Authority.Clear();
            row.Authority.Add(DataTableText.系统配置.ToString(), UserS.EnumAuthority.Edit);
            row.Authority.Add(System.Enum.GetNames(typeof(PosS.EnumAuthority))[0], UserS.EnumAuthority.None);
            Assert.Equal(S.操作成功, row.UpdateAuthority());

            Assert.Null(UserS.GetObject("u01", "x"));
            var back = UserS.GetObject("u01", "pw");
            Assert.Equal(UserS.EnumAuthority.Edit, back.GetAuthority(DataTableText.系统配置));
            Assert.True(back.GetAuthority("数据库配置") < UserS.EnumAuthority.ReadOnly); // tabs hidden without the right
        }

        [Fact]
        public void UserRulesOfWindowUser()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First().Id;
            // the failure status is what WindowUser shows
            Assert.Equal(S.名称不能为空, new UserS { GroupSId = group, UserNO = "x" }.Insert());
            Assert.Equal(S.类别不能为空, new UserS { Name = "n", UserNO = "x" }.Insert());
            Assert.Equal(S.编号已存在或为空, new UserS { Name = "李四", GroupSId = group, UserNO = "root", Flag = UserS.EnumFlag.系统管理用户 }.Insert());
            Assert.Equal(S.编号已存在或为空, new UserS { Name = "李四", GroupSId = group, Flag = UserS.EnumFlag.POS操作员 }.Insert());
            var user = new UserS { Name = "李四", GroupSId = group, UserNO = "002", Flag = UserS.EnumFlag.系统管理用户 };
            Assert.Equal(S.操作成功, user.Insert());
            Assert.Equal(S.操作成功, user.Update()); // its own number does not count
            // the root user has every right, so SysConfig locks its authority button
            var root = UserS.GetList(group).Single(u => u.UserNO == "root");
            Assert.Equal(UserS.EnumFlag.操作员, root.Flag);
            Assert.Equal(UserS.EnumAuthority.删除, root.GetAuthority(DataTableText.系统配置));
        }
    }
}
