using System;
using System.Linq;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class PromotionSTests
    {
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;

        [Fact]
        public void GiftPromotionIsSavedListedWithItsGiftsAndVoided()
        {
            TestDb.Open();
            var unit = new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" };
            Assert.Equal(OK, unit.Insert());
            var group = GroupS.GetList(GroupS.EnumFlag.商品分类, null).First();
            var a = new ProductS { Name = "赠品A", GroupSId = group.Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售 };
            var b = new ProductS { Name = "赠品B", GroupSId = group.Id, UnitId = unit.Id, Flag = ProductS.EnumFlag.可销售 };
            Assert.Equal(OK, a.Insert());
            Assert.Equal(OK, b.Insert());

            Assert.Equal(DataTableS.EnumDatabaseStatus.名称不能为空, new PromotionS().Insert());
            var promotion = new PromotionS
            {
                Name = "满百送", StartDateTime = DateTime.Today, EndDateTime = DateTime.Today.AddDays(7), MoneyMin = 100, MoneyMax = 500,
                Flag = PromotionS.EnumFlag.赠送, FlagValue = b.Id + "," + a.Id,
            };
            Assert.Equal(OK, promotion.Insert());

            var back = PromotionS.GetList(null, null, PromotionS.EnumEnable.普通).Single();
            Assert.Equal("满百送", back.Name);
            // WindowPromotion lists the gifts of FlagValue's ids through GetListInStoreSById.
            Assert.Equal(b.Id + "," + a.Id, back.FlagValue);
            Assert.Equal(new[] { "赠品B", "赠品A" }, ProductS.GetListInStoreSById(null, new[] { b.Id, a.Id }).Select(p => p.Name));

            Assert.Equal(OK, back.ZuoFei());
            Assert.Empty(PromotionS.GetList(null, null, PromotionS.EnumEnable.普通));
            Assert.Single(PromotionS.GetList(null, null, PromotionS.EnumEnable.作废));
        }

        [Fact]
        public void CouponBatchKeepsItsScoreChoice()
        {
            TestDb.Open();
            // WindowCoupons 勾选“积分”后发放 J01~J02。
            Assert.Equal(OK, new CouponsS { Name = "积分券", Money = 5, IsScore = true }.Insert("J01", "J02"));
            Assert.Equal(new[] { true, true }, CouponsS.GetList(null, null, CouponsS.EnumEnable.可用).Select(c => c.IsScore));
        }
    }
}
