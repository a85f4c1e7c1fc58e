/*
 * Checks that products are listed with their unit name, and the rules a bill-of-materials save
 * enforces. A materials list must not be empty, and a purchasable set may not contain a non-stock
 * item. Saved lines come back in order, with price shares summing to 1.
 */
using System.Linq;
using ELLADOR.Data.Table;
using Xunit;
using S = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus;

namespace DrateNo.Tests
{
    public class ProductSTests
    {
        [Fact]
        public void ProductIsListedWithItsUnit()
        {
            TestDb.Open();
            var product = TestDb.Product(out _);
            Assert.Equal("个", ProductS.GetList(null, new[] { 0, 1, 2 }, null, false).Single(f => f.Id == product.Id)._UnitName);
        }

        /// <summary>The bill-of-materials editor's rules; SetmealS and 可销售物料清单 list GetWuLiaoList(null, true).</summary>
        [Fact]
        public void BillOfMaterialsRules()
        {
            TestDb.Open();
            var part = TestDb.Product(out _);
            var service = new ProductS { Name = "安装服务", GroupSId = part.GroupSId, UnitId = part.UnitId, Flag = ProductS.EnumFlag.免库存 };
            service.Insert();

            var set = new ProductS { Name = "整机", GroupSId = part.GroupSId, UnitId = part.UnitId, IsWuLiao = true };
            Assert.Equal(S.物料清单明细不能为空, set.Insert());
            set._WuLiaoQingDan = new System.Collections.ObjectModel.ObservableCollection<ProductS> { ProductS.GetObject(null, part.Id), ProductS.GetObject(null, service.Id) };
            // Without an explicit Flag, the set is refused as a purchasable list holding the
            // non-stock service; making it 可销售 lets the same lines through.
            Assert.Equal(S.可采购的物料清单不能包含免库存商品, set.Insert());
            set.Flag = ProductS.EnumFlag.可销售;
            set._WuLiaoQingDan[0]._TempQuantity = 1;
            set._WuLiaoQingDan[0]._TempPrice = 0.3;
            Assert.Equal(S.操作成功, set.Insert());

            var lines = ProductS.GetWuLiaoList(null, true).Single()._WuLiaoQingDan;
            Assert.Equal(new[] { part.Id, service.Id }, lines.Select(f => f.Id));
            // Only the first line's share is set, to 0.3, yet the saved shares sum to 1 within 6
            // decimals, so the other line carries 0.7.
            Assert.Equal(1, lines.Sum(f => f._TempPrice), 6);
        }
    }
}
