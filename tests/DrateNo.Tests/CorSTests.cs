/*
 * Checks CorS customer saves as the customer editor makes them. An inserted customer appears in
 * the customer list and in a search by part of its name. An edit saved with Update and then
 * UpdateCorSInfo keeps its new address and contact, and a customer without a group is refused. VIP
 * numbers must be unique, and a membership whose end date has passed is stored with VipUsed false.
 */
using System;
using System.Linq;
using ELLADOR.Data.Table;
using Xunit;
using S = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus;

namespace DrateNo.Tests
{
    /// <summary>
    /// CorS.MainWindow (customer editor) saves, and the lists that show its customers.
    /// </summary>
    public class CorSTests
    {
        [Fact]
        public void EditedCustomerIsListedAndKeepsFieldsAndItsNewContact()
        {
            TestDb.Open();
            // A group is required, as the last check of this test shows, so the first 普通 客商分类
            // group is used.
            var group = GroupS.GetList(GroupS.EnumFlag.客商分类, GroupS.EnumEnable.普通).First().Id;
            var c = new CorS { Name = "华强电子", Tel = "0755-1234", GroupSId = group };
            Assert.Equal(S.操作成功, c.Insert());
            Assert.Equal("0755-1234", CorS.GetList(null, new[] { 0 }, new[] { 0, 2 }).Single(f => f.Id == c.Id).Tel); // 客户 menu
            Assert.Equal(c.Id, CorS.GetList("华强", null, CorS.EnumEnable.作用中, CorS.EnumFlag.客户).Single().Id); // GetCorS search
            // MainWindow.Save on an existing row: Update, then UpdateCorSInfo for the contacts
            var edit = CorS.GetObject(c.Id);
            edit.Address = "深圳";
            edit.AllContact.Add(new UserS { Name = "王五", Phone = "139" });
            Assert.Equal(S.操作成功, edit.Update());
            // Both calls are made in this order, and the read-back checks the new address and a
            // single contact with phone 139.
            Assert.Equal(S.操作成功, edit.UpdateCorSInfo());
            var back = CorS.GetObject(c.Id);
            Assert.Equal("深圳", back.Address);
            Assert.Equal("139", back.AllContact.Single().Phone);
            // a customer without a group is refused
            Assert.Equal(S.类别不能为空, new CorS { Name = "无分类" }.Insert());
        }

        [Fact]
        public void VipNumberIsUniqueAndExpiredMembershipIsDropped()
        {
            TestDb.Open();
            var a = TestDb.Member();
            Assert.Single(CorS.GetVipList("V1", true));

            var b = new CorS { Name = "会员乙", GroupSId = a.GroupSId, VipUsed = true, VipNO = "V1", VipUniqueSId = a.VipUniqueSId, VipDateEnd = DateTime.Now.AddYears(1) };
            Assert.Equal(S.会员卡号为空或者已存在, b.Insert());
            b.VipNO = "V2";
            // With an end date one day in the past, the insert succeeds but VipUsed is stored as
            // false.
            b.VipDateEnd = DateTime.Now.AddDays(-1);
            Assert.Equal(S.操作成功, b.Insert());
            Assert.False(CorS.GetObject(b.Id).VipUsed);
        }
    }
}
