using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;
using S = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus;

namespace DrateNo.Tests
{
    /// <summary>
    /// Basic data: users, customers, stores, products and lookup values.
    /// </summary>
    public class BasicDataTests
    {
        [Fact]
        public void CustomerStoreAndProductReadBackThroughTheirLists()
        {
            TestDb.Open();
            var customer = new CorS { Name = "华强电子", Tel = "0755-1234", GroupSId = GroupS.GetList(GroupS.EnumFlag.客商分类, GroupS.EnumEnable.普通).First().Id };
            Assert.Equal(S.操作成功, customer.Insert());
            Assert.Equal("0755-1234", CorS.GetList(null, new[] { 0 }, new[] { 0, 2 }).Single(f => f.Id == customer.Id).Tel); // 客户 menu
            Assert.Equal(customer.Id, CorS.GetList("华强", null, CorS.EnumEnable.作用中, CorS.EnumFlag.客户).Single().Id); // GetCorS search

            var store = new StoreS { Name = "一号仓", IsDefault = true };
            Assert.Equal(S.操作成功, store.Insert());
            Assert.Equal("一号仓", StoreS.GetList(false, StoreS.EnumEnable.未删除).Single().Name);

            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "台" };
            Assert.Equal(S.操作成功, unit.Insert());
            var product = new ProductS { Name = "打印机", Code = "P001", UnitId = unit.Id, GroupSId = GroupS.GetList(GroupS.EnumFlag.商品分类, GroupS.EnumEnable.普通).First().Id };
            Assert.Equal(S.操作成功, product.Insert());
            var p = ProductS.GetList(null, new[] { 0, 1, 2 }, null, false).Single();
            Assert.Equal("P001", p.Code);
            Assert.Equal("台", p._UnitName);
        }

        /// <summary>WorkArea.BeginBindData pages its list (GroupDataCount rows from _Temp_uint); a form's combo reads all.</summary>
        [Fact]
        public void WorkAreaListReadsOnePageAndOtherReadsAll()
        {
            TestDb.Open();
            for (int i = 0; i < 6; i++)
                Assert.Equal(S.操作成功, new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "U" + i }.Insert());
            SysConfig.SysConfigParams.GroupDataCount = 2;
            try
            {
                SQLdata.Paging = true;
                var first = UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通).Select(f => f.Name);
                SysConfig.SysConfigParams._Temp_uint = 2;
                var second = UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通).Select(f => f.Name);
                Assert.Equal(new[] { "U0", "U1" }, first);
                Assert.Equal(new[] { "U2", "U3" }, second);
            }
            finally { SQLdata.Paging = false; }
            Assert.Equal(6, UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通).Count);
        }

        [Fact]
        public void UserNumberMustBeFreeAndGiven()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First().Id;
            Assert.Equal(S.编号已存在或为空, new UserS { Name = "李四", GroupSId = group, UserNO = "root", Flag = UserS.EnumFlag.系统管理用户 }.Insert());
            Assert.Equal(S.编号已存在或为空, new UserS { Name = "李四", GroupSId = group, Flag = UserS.EnumFlag.POS操作员 }.Insert());
            var user = new UserS { Name = "李四", GroupSId = group, UserNO = "002", Flag = UserS.EnumFlag.系统管理用户 };
            Assert.Equal(S.操作成功, user.Insert());
            Assert.Equal(S.操作成功, user.Update()); // its own number does not count
        }

        [Fact]
        public void VipNumberIsUniqueAndExpiredMembershipIsDropped()
        {
            TestDb.Open();
            var vipType = new UniqueS(UniqueS.EnumFlag.会员分类) { Name = "金卡" };
            vipType.Insert();
            var a = CorS.GetObject(DbDefine.posUserId);
            a.VipUsed = true; a.VipNO = "V1"; a.VipUniqueSId = vipType.Id; a.VipDateEnd = DateTime.Now.AddYears(1);
            Assert.Equal(S.操作成功, a.Update());
            Assert.Single(CorS.GetVipList("V1", true));

            var b = new CorS { Name = "会员乙", GroupSId = a.GroupSId, VipUsed = true, VipNO = "V1", VipUniqueSId = vipType.Id, VipDateEnd = DateTime.Now.AddYears(1) };
            Assert.Equal(S.会员卡号为空或者已存在, b.Insert());
            b.VipNO = "V2";
            b.VipDateEnd = DateTime.Now.AddDays(-1);
            Assert.Equal(S.操作成功, b.Insert());
            Assert.False(CorS.GetObject(b.Id).VipUsed);
        }

        [Fact]
        public void ShopFlagIsUniqueAndOneDefaultStore()
        {
            TestDb.Open();
            var shop = new StoreS { Name = "东门店", Flag = StoreS.EnumFlag.连锁门店, ShopFlag = "D01" };
            Assert.Equal(S.操作成功, shop.Insert());
            Assert.Equal(S.连锁门店标识为空或已存在, new StoreS { Name = "西门店", Flag = StoreS.EnumFlag.连锁门店, ShopFlag = "D01" }.Insert());
            shop.Name = "东门旗舰店";
            Assert.Equal(S.操作成功, shop.Update());

            var first = new StoreS { Name = "甲仓", IsDefault = true };
            first.Insert();
            var second = new StoreS { Name = "乙仓", IsDefault = true };
            second.Insert();
            Assert.Equal(second.Id, StoreS.GetDefault().Id);
        }

        [Fact]
        public void BillOfMaterialsRules()
        {
            TestDb.Open();
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            unit.Insert();
            var group = GroupS.GetList(GroupS.EnumFlag.商品分类, GroupS.EnumEnable.普通).First().Id;
            var service = new ProductS { Name = "安装服务", GroupSId = group, UnitId = unit.Id, Flag = ProductS.EnumFlag.免库存 };
            var part = new ProductS { Name = "主板", GroupSId = group, UnitId = unit.Id };
            service.Insert();
            part.Insert();

            var set = new ProductS { Name = "整机", GroupSId = group, UnitId = unit.Id, IsWuLiao = true };
            Assert.Equal(S.物料清单明细不能为空, set.Insert());
            set._WuLiaoQingDan = new System.Collections.ObjectModel.ObservableCollection<ProductS> { ProductS.GetObject(null, part.Id), ProductS.GetObject(null, service.Id) };
            Assert.Equal(S.可采购的物料清单不能包含免库存商品, set.Insert());
            set.Flag = ProductS.EnumFlag.可销售;
            set._WuLiaoQingDan[0]._TempQuantity = 1;
            set._WuLiaoQingDan[0]._TempPrice = 0.3;
            Assert.Equal(S.操作成功, set.Insert());

            var lines = ProductS.GetWuLiaoList(null, true).Single()._WuLiaoQingDan;
            Assert.Equal(new[] { part.Id, service.Id }, lines.Select(f => f.Id));
            Assert.Equal(1, lines.Sum(f => f._TempPrice), 6);
        }

        [Fact]
        public void CashAccountCannotBeVoided()
        {
            TestDb.Open();
            var cash = UniqueS.GetList(UniqueS.EnumFlag.支付方式).Single(f => f.Id == DbDefine.cashBankId);
            Assert.Equal(S.操作失败, cash.ZuoFei());
            var bank = new UniqueS(UniqueS.EnumFlag.支付方式) { Name = "建设银行" };
            bank.Insert();
            Assert.Equal(S.操作成功, bank.ZuoFei());
            Assert.Equal(new[] { cash.Id }, UniqueS.GetList(UniqueS.EnumFlag.支付方式, UniqueS.EnumEnable.普通).Select(f => f.Id));
        }
    }
}
