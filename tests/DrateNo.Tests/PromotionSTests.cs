/*
 * Saves a gift promotion and two batches of coupons, lists them by status and voids them.
 * FlagValue holds the gift product ids as a comma-separated string. Coupon batches are voided by
 * date through a fresh CouponsS.
 */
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
            var a = TestDb.Product(out _);
            var b = new ProductS { Name = "赠品", GroupSId = a.GroupSId, UnitId = a.UnitId };
            Assert.Equal(OK, b.Insert());

            // A promotion without a name is refused.
            Assert.Equal(DataTableS.EnumDatabaseStatus.名称不能为空, new PromotionS().Insert());
            var promotion = new PromotionS
            {
                Name = "满百送", StartDateTime = DateTime.Today, EndDateTime = DateTime.Today.AddDays(7), MoneyMin = 100, MoneyMax = 500,
                Flag = PromotionS.EnumFlag.赠送, FlagValue = b.Id + "," + a.Id,
            };
            Assert.Equal(OK, promotion.Insert());

            var back = PromotionS.GetList(null, null, PromotionS.EnumEnable.普通).Single();
            // WindowPromotion lists the gifts of FlagValue's ids through GetListInStoreSById.
            Assert.Equal(b.Id + "," + a.Id, back.FlagValue);
            // The names come back in the order of the ids asked for, b before a.
            Assert.Equal(new[] { "赠品", "商品" }, ProductS.GetListInStoreSById(null, new[] { b.Id, a.Id }).Select(p => p.Name));

            Assert.Equal(OK, back.ZuoFei());
            Assert.Empty(PromotionS.GetList(null, null, PromotionS.EnumEnable.普通));
            Assert.Single(PromotionS.GetList(null, null, PromotionS.EnumEnable.作废));
        }

        /// <summary>WindowCoupons 发放一批券（勾选“积分”）；过期的券在作废时作废。</summary>
        [Fact]
        public void CouponBatchKeepsItsScoreChoiceAndIsVoidedPastItsEnd()
        {
            TestDb.Open();
            var old = new CouponsS { Name = "旧券", Money = 10, StartDateTime = DateTime.Today.AddDays(-10), EndDateTime = DateTime.Today.AddDays(-1) };
            // Numbers Q0001 to Q0003 make three coupons. The second batch, given R01 and an empty
            // end, adds one, for 4 in all.
            Assert.Equal(OK, old.Insert("Q0001", "Q0003"));
            var current = new CouponsS { Name = "积分券", Money = 5, EndDateTime = DateTime.Today.AddDays(5), IsScore = true };
            Assert.Equal(OK, current.Insert("R01", ""));
            Assert.Equal(4, CouponsS.GetList(null, null, CouponsS.EnumEnable.可用).Count);

            // Voiding as of now catches the old batch, which ended yesterday. The current batch
            // ends in five days and stays usable.
            new CouponsS().ZuoFei(DateTime.Now);

            var left = CouponsS.GetList(null, null, CouponsS.EnumEnable.可用).Single();
            Assert.Equal("R01", left.OrderNO);
            // The IsScore choice survives the save and the read-back.
            Assert.True(left.IsScore);
            Assert.Equal(3, CouponsS.GetList(null, null, CouponsS.EnumEnable.作废).Count);
        }
    }
}
