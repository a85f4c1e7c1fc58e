using System.Linq;
using ELLADOR.Data.Table;
using Xunit;
using S = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus;

namespace DrateNo.Tests
{
    /// <summary>
    /// CorS.MainWindow (customer editor) and UniqueS.UniqueSExt (lookup-value editor) saves.
    /// </summary>
    public class CorSTests
    {
        [Fact]
        public void EditedCustomerKeepsFieldsAndItsNewContact()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.客商分类, GroupS.EnumEnable.普通).First().Id;
            var c = new CorS { Name = "华强电子", GroupSId = group };
            Assert.Equal(S.操作成功, c.Insert());
            // MainWindow.Save on an existing row: Update, then UpdateCorSInfo for the contacts
            var edit = CorS.GetObject(c.Id);
            edit.Address = "深圳";
            edit.AllContact.Add(new UserS { Name = "王五", Phone = "139" });
            Assert.Equal(S.操作成功, edit.Update());
            Assert.Equal(S.操作成功, edit.UpdateCorSInfo());
            var back = CorS.GetObject(c.Id);
            Assert.Equal("深圳", back.Address);
            Assert.Equal("139", back.AllContact.Single().Phone);
            // a customer without a group is refused
            Assert.Equal(S.类别不能为空, new CorS { Name = "无分类" }.Insert());
        }

        [Fact]
        public void LookupValueEditIsSaved()
        {
            TestDb.Open();
            var brand = new UniqueS(UniqueS.EnumFlag.品牌) { Name = "甲" };
            Assert.Equal(S.操作成功, brand.Insert());
            var edit = UniqueS.GetList(UniqueS.EnumFlag.品牌, UniqueS.EnumEnable.普通).Single();
            edit.Name = "乙";
            Assert.Equal(S.操作成功, edit.Update());
            Assert.Equal("乙", UniqueS.GetList(UniqueS.EnumFlag.品牌).Single().Name);
        }
    }
}
