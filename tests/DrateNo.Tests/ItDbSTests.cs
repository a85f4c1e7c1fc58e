/*
 * Checks ItDbS IT asset records. A device and a software entry saved with their default status are
 * listed by kind, with the purchase date, the related device and the file bytes intact. Inserts
 * and updates need a name and a code that no other asset uses. Voiding an asset removes it from
 * the 启用 list and makes older copies of it fail to update.
 */
using System;
using System.Linq;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class ItDbSTests
    {
        [Fact]
        public void DeviceAndSoftwareAreSavedAndListedByKind()
        {
            TestDb.Open();
            // Saved with the status the Hardware and Software forms open on (None).
            var pc = new ItDbS { Flag = ItDbS.EnumFlag.物理设备, Name = "服务器", Code = "IT001", IpV4 = "127.0.0.1", PurchaseDate = new DateTime(2020, 1, 2) };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, pc.Insert());
            // RelatedSoftware holds the device's Id as text, which links the software to the
            // device saved above.
            var sw = new ItDbS { Flag = ItDbS.EnumFlag.软件, Name = "数据库", Code = "SW001", RelatedSoftware = pc.Id.ToString(), File = new byte[] { 1, 2, 3 } };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, sw.Insert());

            // None is among the requested statuses because both records were saved without setting
            // Enable.
            var back = ItDbS.GetList(ItDbS.EnumFlag.物理设备, ItDbS.EnumEnable.None, ItDbS.EnumEnable.启用, ItDbS.EnumEnable.自用).Single();
            Assert.Equal(new DateTime(2020, 1, 2), back.PurchaseDate);
            var soft = ItDbS.GetList(ItDbS.EnumFlag.软件, ItDbS.EnumEnable.None, ItDbS.EnumEnable.启用, ItDbS.EnumEnable.自用).Single();
            Assert.Equal(pc.Id.ToString(), soft.RelatedSoftware);
            Assert.Equal(new byte[] { 1, 2, 3 }, soft.File);
        }

        [Fact]
        public void AssetNeedsNameAndOwnCodeAndVoidedOneLeavesTheList()
        {
            TestDb.Open();
            Assert.Equal(DataTableS.EnumDatabaseStatus.编号已存在或为空, new ItDbS { Name = "交换机" }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.名称不能为空, new ItDbS { Code = "IT009" }.Insert());
            var a = new ItDbS { Name = "交换机", Code = "IT001", Enable = ItDbS.EnumEnable.启用 };
            var b = new ItDbS { Name = "路由器", Code = "IT002", Enable = ItDbS.EnumEnable.启用 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, a.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, b.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.编号已存在或为空, new ItDbS { Name = "防火墙", Code = "IT002" }.Insert());
            b.Code = "IT001";
            // Update applies the same code check, so giving b the code of a is refused.
            Assert.Equal(DataTableS.EnumDatabaseStatus.编号已存在或为空, b.Update());

            // This copy is read before a is voided, so its Update is then refused as a row changed
            // by another user.
            var stale = ItDbS.GetList(ItDbS.EnumFlag.物理设备, ItDbS.EnumEnable.启用).Single(x => x.Id == a.Id);
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, a.ZuoFei());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据, stale.Update());
            Assert.Equal(new[] { "路由器" }, ItDbS.GetList(ItDbS.EnumFlag.物理设备, ItDbS.EnumEnable.启用).Select(x => x.Name));
        }
    }
}
