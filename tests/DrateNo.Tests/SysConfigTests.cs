using System.Linq;
using DrateNo.Utility;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// The data-layer calls of the settings plug-in (020 SysConfig), made as its windows make them.
    /// </summary>
    public class SysConfigTests
    {
        [Fact]
        public void UserAddedWithRightsAndReadBack()
        {
            TestDb.Open();
            // MainWindow lists the operator groups; WindowUser picks one of them (UCGroupS, Operator groups)
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First();

            // WindowUser.Save
            var user = new UserS();
            user.GroupSId = group.Id;
            user.UserNO = "u01";
            user.Password = "pw";
            user.Name = "张三";
            user.Flag = UserS.EnumFlag.系统管理用户;
            user.Enable = UserS.EnumEnable.启用;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, user.Id == -1 ? user.Insert() : user.Update());

            // MainWindow.ChangeOperatorGroup, then SaveOperatorAuthority with the keys UCauthority holds
            var row = UserS.GetList(group.Id).Single(u => u.UserNO == "u01");
            Assert.Equal(UserS.EnumFlag.系统管理用户, row.Flag); // InitOperatorAuthority makes its rights editable
            row.Authority.Clear();
            row.Authority.Add(DataTableText.系统配置.ToString(), UserS.EnumAuthority.Edit);
            row.Authority.Add(System.Enum.GetNames(typeof(PosS.EnumAuthority))[0], UserS.EnumAuthority.None);
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, row.UpdateAuthority());

            var back = UserS.GetObject("u01", "pw");
            Assert.Equal("张三", back.Name);
            Assert.Equal(UserS.EnumAuthority.Edit, back.GetAuthority(DataTableText.系统配置));
            Assert.True(back.GetAuthority("数据库配置") < UserS.EnumAuthority.ReadOnly); // tabs hidden without the right
        }

        [Fact]
        public void UserRulesOfWindowUser()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First();
            // the failure status is what WindowUser shows
            Assert.Equal(DataTableS.EnumDatabaseStatus.名称不能为空, new UserS { GroupSId = group.Id, UserNO = "x" }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.类别不能为空, new UserS { Name = "n", UserNO = "x" }.Insert());
            // the root user has every right, so SysConfig locks its authority button
            var root = UserS.GetList(group.Id).Single(u => u.UserNO == "root");
            Assert.Equal(UserS.EnumFlag.操作员, root.Flag);
            Assert.Equal(UserS.EnumAuthority.删除, root.GetAuthority(DataTableText.系统配置));
        }
    }
}
