/*
 * Tests how the stock windows use the data layer: stores, stock orders, counts, transfers, price
 * adjustments and stock limits. Each test opens a fresh SQLite database, either through
 * TestDb.Open or through Open, which also sets up one product and two stores. Orders are saved
 * with Insert, then ShenHe or ZuoFei is called on them. Stock is checked through Stock, which
 * reads the stock row of the one product in a store. Stock relies on the static ids that Open
 * sets, so tests that use it call Open first.
 */
using System.Linq;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>仓库、出入库单、盘点、调拨、库存调价与库存上下限，按 StoreS 插件的窗口调用数据层的方式。</summary>
    public class StoreSTests
    {
        /// <summary>
        /// Every status assertion compares against this success value unless a specific failure
        /// status is expected.
        /// </summary>
        private const DataTableS.EnumDatabaseStatus OK = DataTableS.EnumDatabaseStatus.操作成功;
        /// <summary>
        /// Set by each call to Open; the values last only for the test that made them.
        /// </summary>
        private static long product, store, store2;

        /// <summary>新库：两个仓库，一个商品在第一个仓库入库 10 个、单价 5。</summary>
        private static void Open()
        {
            TestDb.Open();
            StoreS s;
            // TestDb.Product also creates the first store and returns it through s; s is then
            // reused for the second store.
            product = TestDb.Product(out s).Id;
            store = s.Id;
            s = new StoreS { Name = "分仓" };
            Assert.Equal(OK, s.Insert());
            store2 = s.Id;
            // After this, store holds 10 units at average price 5, and store2 has no stock row at
            // all.
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.入库单, store, product, 10, 5);
        }

        private static ProductSInStoreS Stock(long storeSId)
        {
            // SingleOrDefault returns null when the store has no row for the product, which the
            // transfer test relies on. It throws if a store has two rows for the product.
            return ProductSInStoreS.GetList(new[] { storeSId }, new[] { product }).SingleOrDefault();
        }

        [Fact]
        public void ShopFlagIsUniqueAndOneDefaultStore()
        {
            TestDb.Open();
            var shop = new StoreS { Name = "东门店", Flag = StoreS.EnumFlag.连锁门店, ShopFlag = "D01" };
            Assert.Equal(OK, shop.Insert());
            // A second chain shop with the same ShopFlag is refused, while the update below keeps
            // its own flag without conflict.
            Assert.Equal(DataTableS.EnumDatabaseStatus.连锁门店标识为空或已存在, new StoreS { Name = "西门店", Flag = StoreS.EnumFlag.连锁门店, ShopFlag = "D01" }.Insert());
            shop.Name = "东门旗舰店";
            Assert.Equal(OK, shop.Update());

            var first = new StoreS { Name = "甲仓", IsDefault = true };
            first.Insert();
            var second = new StoreS { Name = "乙仓", IsDefault = true };
            second.Insert();
            // Both stores were saved with IsDefault, and GetDefault returns the later one.
            Assert.Equal(second.Id, StoreS.GetDefault().Id);
            // The chain shop inserted above is not in this list, so with these arguments GetList
            // leaves it out.
            Assert.Equal(new[] { "甲仓", "乙仓" }, StoreS.GetList(false, StoreS.EnumEnable.未删除).Select(f => f.Name));
        }

        /// <summary>StoreSIO: 出库单保存后不动库存，审核后按平均成本出库，之后不能再审核或作废。</summary>
        [Fact]
        public void PostedStockOrderMovesStockAtAveragePriceAndIsLocked()
        {
            Open();
            var issue = new StoreOrderS(StoreOrderS.EnumFlag.出库单) { StoreSId = store };
            issue.ProductSList.Add(TestDb.Line(product, 4, 9));
            // 免库存商品随单出库，不建库存行。
            var p = ProductS.GetObject(null, product);
            // A product flagged 免库存 may be on the order, and Insert still succeeds.
            var service = new ProductS { Name = "安装费", GroupSId = p.GroupSId, UnitId = p.UnitId, Flag = ProductS.EnumFlag.免库存 };
            Assert.Equal(OK, service.Insert());
            issue.ProductSList.Add(TestDb.Line(service.Id, 1, 50));
            Assert.Equal(OK, issue.Insert());
            // Saving the order leaves stock untouched.
            Assert.Equal(10, Stock(store).Quantity);
            // The order is reloaded by its number before ShenHe.
            Assert.Equal(OK, StoreOrderS.GetObject(issue.OrderNO).ShenHe());
            Assert.Equal(6, Stock(store).Quantity);
            // Stock falls from 10 to 6, and the average price stays at 5 instead of taking the
            // line price 9.
            Assert.Equal(5, Stock(store).AveragePrice);

            var saved = StoreOrderS.GetObject(issue.OrderNO);
            // Once audited, the order refuses both a second ShenHe and ZuoFei, and the stock stays
            // at 6.
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, saved.ShenHe());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, saved.ZuoFei());
            Assert.Equal(6, Stock(store).Quantity);

            // 负库存入库到 0：平均成本取入库单价。
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.出库单, store2, product, 5, 4);
            // Worked example: store2 starts with no stock, an issue of 5 takes it to -5, and a
            // receipt of 5 at price 6 brings it to 0. The resulting average price is 6, the
            // receipt price.
            TestDb.PostStockOrder(StoreOrderS.EnumFlag.入库单, store2, product, 5, 6);
            Assert.Equal(0, Stock(store2).Quantity);
            Assert.Equal(6, Stock(store2).AveragePrice);
        }

        /// <summary>各仓库存窗口提交一行即保存上下限（没有库存行时新建）；自动补货按上下限补货时读出。</summary>
        [Fact]
        public void StockLimitsAreSavedForRestocking()
        {
            Open();
            // store2 has no stock row yet, so this call creates one.
            Assert.Equal(OK, ProductSInStoreS.UpdateQuantityLimit(product, store2, 10, 50));
            // The second call overwrites the limits of the same row instead of adding a new row.
            Assert.Equal(OK, ProductSInStoreS.UpdateQuantityLimit(product, store2, 20, 100));

            // Single shows that store2 has exactly one row with a maximum set.
            var limited = ProductSInStoreS.GetListWhereSetQuantityMax(new[] { store2 }).Single();
            Assert.Equal(product, limited.ProductSId);
            Assert.Equal(20, limited.QuantityMin);
            Assert.Equal(100, limited.QuantityMax);
        }

        [Fact]
        public void ClosedStockCountSetsStockToCountedQuantity()
        {
            Open();
            // PanDian: 准备 查询仓库商品，开始 按账面数与成本写行，在表格中填盘点数后保存，结束 审核。
            var columns = new UserConfig().GetUserUIparams(DataTableText.盘点准备单).Items;
            Assert.Contains("_QuantityOld", columns.Select(c => c.BindingName));
            Assert.Equal(new[] { "_QuantityNew" }, columns.Where(c => !c.IsReadOnly).Select(c => c.BindingName));
            // The returned product carries the book quantity and average cost of this store, and
            // these are copied into the count line.
            var p = ProductS.GetListInStoreSBySearch(store, null).Single(f => f.Id == product);
            var order = new CheckStoreS { StoreSId = store };
            order.ProductSList.Add(new ProductSInCheckStoreS { ProductSId = p.Id, QuantityOld = p._Quantity, AveragePrice = p._AveragePrice });
            Assert.Equal(OK, order.Insert());

            // The only count in this database, read back as the count window would reload it.
            var started = CheckStoreS.GetList(null, null, null).Single();
            Assert.Equal(10, started.ProductSList.Single().QuantityOld);
            started.ProductSList.Single().QuantityNew = 7;
            // Saving the counted quantity of 7 does not change stock; it is still 10.
            Assert.Equal(OK, started.Update());
            Assert.Equal(10, Stock(store).Quantity);

            var counted = CheckStoreS.GetList(null, null, null).Single();
            Assert.Equal(7UL, counted.ProductSList.Single().QuantityNew);
            // ShenHe replaces the book quantity with the counted 7, and after that ZuoFei is
            // refused.
            Assert.Equal(OK, counted.ShenHe());
            Assert.Equal(7, Stock(store).Quantity);
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, counted.ZuoFei());
        }

        [Fact]
        public void OpenCountLocksTheStockOfItsStoreWhenSet()
        {
            Open();
            // 系统参数窗口勾选“盘点时锁定库存”后保存。
            var config = SysConfig.SysConfigParams;
            config.LockQuantityWherePanDian = true;
            // The setting is saved before the count is opened.
            Assert.Equal(OK, config.Update());
            var count = new CheckStoreS { StoreSId = store };
            Assert.Equal(OK, count.Insert());
            // While a count on this store is open, a second count on the same store is refused.
            Assert.Equal(DataTableS.EnumDatabaseStatus.当前盘点仓库已开始或盘点日期错误, new CheckStoreS { StoreSId = store }.Insert());

            var receipt = new StoreOrderS(StoreOrderS.EnumFlag.入库单) { StoreSId = store };
            receipt.ProductSList.Add(TestDb.Line(product, 1, 5));
            Assert.Equal(OK, receipt.Insert());
            // The receipt can still be saved, but ShenHe is refused while the count is open.
            Assert.Equal(DataTableS.EnumDatabaseStatus.盘点状态禁止出入库, receipt.ShenHe());
            var transfer = new AllocationS { StoreSOutId = store2, StoreSInId = store };
            transfer.ProductSList.Add(TestDb.Line(product, 1, 5));
            Assert.Equal(OK, transfer.Insert());
            // A transfer into the counted store is likewise refused at ShenHe.
            Assert.Equal(DataTableS.EnumDatabaseStatus.盘点状态禁止出入库, transfer.ShenHe());
            // 门店收货 of a 配送单 to this store (shop MD01) is refused before the 配送单 changes.
            var delivery = new PosRequestS(PosRequestS.EnumFlag.配送单) { ShopFlag = "MD01" };
            delivery.ProductSList.Add(TestDb.Line(product, 2, 5));
            Assert.Equal(OK, delivery.Insert());
            // Auditing the delivery itself succeeds, and only ShouHuo is refused.
            Assert.Equal(OK, delivery.ShenHe());
            Assert.Equal(DataTableS.EnumDatabaseStatus.盘点状态禁止出入库, delivery.ShouHuo());
            // The delivery is still at 已审核, and stock is still 10.
            Assert.Equal(PosRequestS.EnumEnable.已审核, PosRequestS.GetList(PosRequestS.EnumFlag.配送单, null).Single().Enable);
            Assert.Equal(10, Stock(store).Quantity);

            // Voiding the count lifts the lock, and the receipt and ShouHuo that were refused now
            // go through.
            Assert.Equal(OK, count.ZuoFei());
            Assert.Equal(OK, receipt.ShenHe());
            Assert.Equal(OK, delivery.ShouHuo());
            // 10 plus the receipt of 1 plus the delivery of 2 gives 13. The transfer is never
            // audited, so it adds nothing.
            Assert.Equal(13, Stock(store).Quantity);
        }

        [Fact]
        public void AuditedTransferMovesStockBetweenStores()
        {
            Open();
            // DiaoBo: 行取自调出仓库的库存，保存后审核。
            var line = ProductS.GetListInStoreSBySearch(store, null).Single(f => f.Id == product);
            // Quantity 4 at the store's current average cost of 5.
            line._TempQuantity = 4;
            line._TempPrice = line._AveragePrice;
            var order = new AllocationS { StoreSOutId = store, StoreSInId = store };
            order.ProductSList.Add(line);
            // The same store on both sides is refused.
            Assert.Equal(DataTableS.EnumDatabaseStatus.仓库验证失败, order.Insert());
            order.StoreSInId = store2;
            // The same object, after the failed Insert, can be saved once StoreSInId is corrected.
            Assert.Equal(OK, order.Insert());
            // Saving the transfer alone does not create stock at the receiving store.
            Assert.Null(Stock(store2));
            Assert.Equal(OK, order.ShenHe());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, order.ShenHe());

            Assert.Equal(6, Stock(store).Quantity);
            Assert.Equal(4, Stock(store2).Quantity);
            // store keeps 6, and store2 gets 4 at the sending store's average cost of 5.
            Assert.Equal(5, Stock(store2).AveragePrice);
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, order.ZuoFei());
        }

        [Fact]
        public void PriceAdjustmentSetsAveragePriceOfItsStore()
        {
            Open();
            // KuCunTiaoJia: 行单价即新的平均成本，保存即生效。
            var order = new AdjustAveragePriceS { StoreSId = store };
            // An adjustment with no lines is refused.
            Assert.Equal(DataTableS.EnumDatabaseStatus.明细记录不能为空, order.Insert());
            var line = ProductS.GetListInStoreSBySearch(store, null).Single(f => f.Id == product);
            // The line price becomes the store's new average cost.
            line._TempPrice = 8;
            order.ProductSList.Add(line);
            // Insert alone applies the price; ShenHe is never called.
            Assert.Equal(OK, order.Insert());

            Assert.Equal(8, Stock(store).AveragePrice);
            // Only the average price changes to 8, and the quantity stays at 10.
            Assert.Equal(10, Stock(store).Quantity);
            var saved = AdjustAveragePriceS.GetList(null, null, store).Single();
            // The saved line reads back the new price in _TempPrice.
            Assert.Equal(8, saved.ProductSList.Single()._TempPrice);
        }
    }
}
