/*
 * Runs the follow-up work for many kinds of document after they are inserted, updated, approved
 * (ShenHe), voided (ZuoFei), received (ShouHuo) or posted (RuZhang). Each static overload takes
 * one document type and writes the rows that depend on it: detail lines, ProductSIO stock
 * movements, ProductSInStoreS balances, PayS payment documents, bank and customer balances, and
 * VIP points, mostly as SQL text run through SQLdata. Approving a purchase or sales order creates
 * a StoreOrderS. Approving that StoreOrderS picks its branch from the first two characters of
 * RelatedOrderNO, moves stock and creates the final PayS. Approving a PayS moves the money and
 * confirms pending points. Most Update overloads delete the detail rows and call Insert again, and
 * most handlers end by raising one of the static events so that listeners can refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;
using System.Diagnostics;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// Holds only static members, so all state is the four events plus the DbDefine and SysConfig
    /// values it reads; the compiler picks the overload from the static type of the document
    /// passed.
    /// </summary>
    public sealed class CPU
    {
        /// <summary>
        /// One signature serves all four events; handlers get the document as IDataTable and must
        /// test its concrete type themselves.
        /// </summary>
        public delegate void TableObject(IDataTable table);
        /// <summary>
        /// Raised at the end of most Insert overloads, after the dependent rows are written, so a
        /// handler sees the complete document; JieZhuanS, WuLiuS, AfterSaleServiceS and offline POS
        /// orders do not raise it.
        /// </summary>
        public static event TableObject InsertTableObject;
        /// <summary>
        /// Raised after the approval work of AllocationS, PurchaseOrderS, SalesOrderS, StoreOrderS
        /// and PayS, and also at the end of WuLiuS Insert.
        /// </summary>
        public static event TableObject ShenHeTableObject;
        /// <summary>
        /// In this class only ZuoFeiEvent raises this; none of the ZuoFei overloads below do.
        /// </summary>
        public static event TableObject ZuoFeiTableObject;
        /// <summary>
        /// Used where a whole list must be refreshed rather than one row added, such as PosRequestS
        /// RuZhang, voided promotions and coupons, HouseS changes, AfterSaleServiceS and PosOrderS
        /// updates.
        /// </summary>
        public static event TableObject ReloadTableList;

        /// <summary>
        /// Checks a writer's result in debug builds; the writer itself runs in every build.
        /// </summary>
        static void Checked(bool succeeded) { Debug.Assert(succeeded); }

        /// <summary>
        /// An event can only be invoked inside its declaring class, so other classes call this to
        /// raise ReloadTableList; with no subscriber nothing runs.
        /// </summary>
        internal static void ReloadTableListNow(IDataTable table)
        {
            if (ReloadTableList != null)
                ReloadTableList(table);
        }

        /// <summary>
        /// Lets other classes raise ZuoFeiTableObject for the same reason; with no subscriber the
        /// call has no effect.
        /// </summary>
        internal static void ZuoFeiEvent(IDataTable table)
        {
            if (ZuoFeiTableObject != null)
                ZuoFeiTableObject(table);
        }

        #region PosRequestS
        /// <summary>
        /// Writes the request's product lines under the 配送单 detail flag whatever the request's own
        /// Flag is, marks any request it refers to, and only then notifies listeners.
        /// </summary>
        internal static void Insert(PosRequestS order)
        {
            InsertProductSInOrderS(order.ProductSList, ProductSInOrderS.EnumFlag.配送单, order.OrderNO);
            // The referenced request is set to Enable=2; voiding a 配送单 through ZuoFei below sets
            // it back to 1.
            if (!string.IsNullOrEmpty(order.RelatedOrderNO))
                SQLdata.ExecuteNonQuery("update PosRequestS set Enable=2 where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Deletes every detail line of this request, then reruns Insert, which rebuilds the lines
        /// from ProductSList, marks the referenced request again and raises InsertTableObject
        /// again.
        /// </summary>
        internal static void Update(PosRequestS order)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSInOrderS where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'");
            Insert(order);
        }

        /// <summary>
        /// A 请货单 approval has no stock effect; any other flag reaches InsertStoreOrderS, which
        /// asserts the flag is 配送单.
        /// </summary>
        internal static void ShenHe(PosRequestS order)
        {
            if (order.Flag == PosRequestS.EnumFlag.请货单)
                return;
            InsertStoreOrderS(order);
        }

        /// <summary>
        /// Posting a request changes no rows here; listeners only reload their lists.
        /// </summary>
        internal static void RuZhang(PosRequestS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }

        /// <summary>
        /// Undoes the Enable=2 mark that Insert put on the referenced request, but only for a 配送单
        /// that has one.
        /// </summary>
        internal static void ZuoFei(PosRequestS order)
        {
            if (order.Flag == PosRequestS.EnumFlag.配送单 && !string.IsNullOrEmpty(order.RelatedOrderNO))
                SQLdata.ExecuteNonQuery("update PosRequestS set Enable=1 where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
        }

        /// <summary>
        /// Unlike ShenHe there is no 请货单 check; InsertStoreOrderS decides inbound or outbound from
        /// the request's Enable.
        /// </summary>
        internal static void ShouHuo(PosRequestS order)
        {
            InsertStoreOrderS(order);
        }
        #endregion

        #region PromotionS,CouponsS
        /// <summary>
        /// Promotions, coupons, houses, rooms, groups and similar masters have no dependent rows,
        /// so their Insert only notifies listeners.
        /// </summary>
        internal static void Insert(PromotionS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// A voided promotion triggers a full list reload instead of a row update.
        /// </summary>
        internal static void ZuoFei(PromotionS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }

        internal static void Insert(CouponsS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        internal static void ZuoFei(CouponsS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }
        #endregion

        #region HouseS,RoomS
        internal static void Insert(HouseS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// A changed HouseS reloads the list; no dependent rows are touched.
        /// </summary>
        internal static void Update(HouseS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }

        internal static void ZuoFei(HouseS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }

        internal static void Insert(RoomS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region ItDbS
        internal static void Insert(ItDbS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region ProjectS
        internal static void Insert(FeedbackInProjectS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        internal static void Insert(ScheduleInProjectS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Copies the project's Id onto each product line before inserting it, so the project row
        /// must already carry its Id; a failing line does not stop the later lines or the event.
        /// </summary>
        internal static void Insert(ProjectS order)
        {
            foreach (ProductSInProjectS item in order.ProductSList)
            {
                item.ProjectSId = order.Id;
                Checked(item.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            }
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Deletes all product lines of the project by Id, then Insert writes them again from
        /// ProductSList and raises InsertTableObject again.
        /// </summary>
        internal static void Update(ProjectS order)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSInProjectS where ProjectSId=" + order.Id);                      

            Insert(order);
        }

        /// <summary>
        /// Every schedule entry of the project is set to Enable=3 except entries already at
        /// Enable=2, which keep their state.
        /// </summary>
        internal static void ZuoFei(ProjectS order)
        {
            SQLdata.ExecuteNonQuery("update ScheduleInProjectS set Enable=3 where ProjectSId=" + order.Id +" and Enable<>2");
        }

        /// <summary>
        /// Books the project's Money as a 收款单 for its customer with no invoice and no advance; with
        /// the default useShenHe it is approved at once only when AutoMoney is set, and a Money of
        /// 0 creates nothing.
        /// </summary>
        internal static void RuZhang(ProjectS order) {

            NewPayS(order.CorSId, order.Money, order.OrderNO,
            order.OrderDateTime, PayS.EnumFlag.收款单, -1, false, order.Name, "3004");
        }

        #endregion

        #region JieZhuanS
        /// <summary>
        /// Records the date in the shared DbDefine.jieZhuan field; no rows are written and no event
        /// is raised.
        /// </summary>
        internal static void Insert(JieZhuanS order)
        {
            DbDefine.jieZhuan = order.OrderDateTime;
        }
        #endregion

        #region GroupS
        internal static void Insert(GroupS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region UniqueS
        internal static void Insert(UniqueS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region ProductS
        /// <summary>
        /// For a product with a component list, writes one ProductSInWuLiaoS row per component
        /// linking the component Id to this product Id, with its quantity and a share taken from
        /// _TempPrice. A null list returns before InsertTableObject, so such products raise no
        /// event here.
        /// </summary>
        internal static void Insert(ProductS order)
        {
            if (order._WuLiaoQingDan == null)
                return;

            var count = order._WuLiaoQingDan.Count;
            var totalPercent = 0.0;
            // Walks from the last component down to index 0, so index 0 is written last and can
            // absorb whatever share is left over.
            for (var i = count - 1; i > -1; i--)
            {
                var p = order._WuLiaoQingDan[i];
                var productInWuLiaoS = new ProductSInWuLiaoS();
                productInWuLiaoS.ProductSId = p.Id;
                productInWuLiaoS.WuLiaoId = order.Id;
                productInWuLiaoS.Quantity = p._TempQuantity;
                productInWuLiaoS.Percent = p._TempPrice;
                // Shares are clamped: a negative share becomes 0, and a share that would bring the
                // running total to 1 or more is cut to the remainder, so once the total reaches 1
                // every later component gets 0.
                if (productInWuLiaoS.Percent < 0)
                    productInWuLiaoS.Percent = 0;
                else if (productInWuLiaoS.Percent + totalPercent >= 1)
                    productInWuLiaoS.Percent = 1 - totalPercent;
                totalPercent += productInWuLiaoS.Percent;
                // Example with shares 0.1, 0.2, 0.3 at indexes 0 to 2: index 2 keeps 0.3, index 1
                // keeps 0.2 (total 0.5), index 0 keeps 0.1 (total 0.6) and then gains 0.4, ending
                // at 0.5 so the shares sum to 1. With 0.5, 0.7, 0.2 the total is 0.9 before index
                // 0, which is cut to 0.1.
                if (i == 0)
                    if (totalPercent < 1)
                        productInWuLiaoS.Percent += 1 - totalPercent;
                productInWuLiaoS.Insert();
            }
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// A product for which IsUsed returns true keeps its component rows and raises no event;
        /// otherwise all rows where it is the parent are deleted and rebuilt.
        /// </summary>
        internal static void Update(ProductS order)
        {
            if (order.IsUsed())
                return;
            SQLdata.ExecuteNonQuery("delete from ProductSInWuLiaoS where WuLiaoId=" + order.Id);
            Insert(order);
        }
        #endregion

        #region CorS
        internal static void Insert(CorS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region PosS
        internal static void Insert(PosS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region ScheduleS
        internal static void Insert(ScheduleS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region BankMoneyS
        /// <summary>
        /// For each detail the amount is added to the BankIdIn account and taken from the BankIdOut
        /// account; a zero amount changes neither, because UpdateBalanceMoneyForPayS skips zero.
        /// </summary>
        internal static void Insert(BankMoneyS order)
        {
            foreach (BankMoneyS.DetailTextClass d in order._DetailText)
            {
                UpdateBalanceMoneyForPayS(d.BankIdIn, d.Money);
                UpdateBalanceMoneyForPayS(d.BankIdOut, -d.Money);
            }
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region StoreS
        internal static void Insert(StoreS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region AllocationS
        /// <summary>
        /// Writes two movement rows per line without touching stock balances: the receiving store
        /// gets +quantity at _TempPrice with average 0, and the issuing store gets −quantity at the
        /// product's _AveragePrice with price 0. Balances change only in ShenHe.
        /// </summary>
        internal static void Insert(AllocationS order)
        {
            foreach (var p in order.ProductSList)
            {
                InsertProductSIO(-1, p.Id, order.OrderDateTime, order.OrderNO, order.StoreSInId,
                    0, p._TempPrice, p._TempQuantity,p._SerialNumber);
                InsertProductSIO(-1, p.Id, order.OrderDateTime, order.OrderNO, order.StoreSOutId,
                    p._AveragePrice, 0, -p._TempQuantity, p._SerialNumber);
            }
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// ProductSIO.Remove is called with the order number before Insert writes both movement
        /// rows per line again.
        /// </summary>
        internal static void Update(AllocationS order)
        {
            ProductSIO.Remove(order.OrderNO);
            Insert(order);
        }

        /// <summary>
        /// Applies the transfer to both stores' balances and stamps the movement rows, then
        /// notifies approval listeners.
        /// </summary>
        internal static void ShenHe(AllocationS order)
        {
            CalcProductSInStoreSForAllocationS(order.ProductSList, order.StoreSOutId, order.StoreSInId, order.OrderNO);
            if (ShenHeTableObject != null)
                ShenHeTableObject(order);
        }
        #endregion

        #region AdjustAveragePriceS
        /// <summary>
        /// Saves the lines under the 库存单价调整表 flag, then overwrites AveragePrice in the order's
        /// store with each line's _TempPrice; quantities stay as they are and a product with no
        /// balance row in that store gets none.
        /// </summary>
        internal static void Insert(AdjustAveragePriceS order)
        {
            InsertProductSInOrderS(order.ProductSList, ProductSInOrderS.EnumFlag.库存单价调整表, order.OrderNO);
            var list = new List<string>();
            foreach (var p in order.ProductSList)
                list.Add("update ProductSInStoreS set AveragePrice= " + p._TempPrice + " where ProductSId=" + p.Id + " and StoreSId=" + order.StoreSId);
            // All price updates go to SQLdata in one call as an array of statements.
            SQLdata.ExecuteNonQuery(list.ToArray());
            if (InsertTableObject != null)
                InsertTableObject(order);
        }
        #endregion

        #region CheckStoreS
        /// <summary>
        /// Each counted line gets the document's OrderNO before it is inserted.
        /// </summary>
        internal static void Insert(CheckStoreS order)
        {
            order.ProductSList.ToList().ForEach(p =>{p.OrderNO = order.OrderNO;Checked(p.Insert() == DataTableS.EnumDatabaseStatus.操作成功);});
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Only QuantityNew of existing lines is rewritten, each by its own Id; lines added to or
        /// dropped from the list are neither inserted nor deleted here.
        /// </summary>
        internal static void Update(CheckStoreS order)
        {
            var list = new List<string>();
            foreach (var p in order.ProductSList)
                list.Add("update ProductSInCheckStoreS set QuantityNew=" + p.QuantityNew + " where Id=" + p.Id);
            SQLdata.ExecuteNonQuery(list.ToArray());
        }

        /// <summary>
        /// Sets the stock quantity to the counted QuantityNew outright rather than adding a
        /// difference; AveragePrice stays and no movement rows are written.
        /// </summary>
        internal static void ShenHe(CheckStoreS order)
        {
            var list = new List<string>();
            foreach (var p in order.ProductSList)
                list.Add("update ProductSInStoreS set Quantity=" + p.QuantityNew + " where ProductSId=" + p.ProductSId + " and StoreSId=" + order.StoreSId);
            SQLdata.ExecuteNonQuery(list.ToArray());
        }
        #endregion

        #region CarS
        internal static void Insert(CarS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Only a drive in the 登记受理 state moves its car to CarS.EnumEnable.Plan; any other state
        /// leaves the car untouched.
        /// </summary>
        internal static void Insert(CarDriveS order)
        {
            if (order.Enable == CarDriveS.EnumEnable.登记受理)
                SQLdata.ExecuteNonQuery("update CarS set Enable=" + (long)CarS.EnumEnable.Plan + " where Id=" + order.CarSId);
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Same rule as Insert, but no event is raised.
        /// </summary>
        internal static void Update(CarDriveS order)
        {
            if (order.Enable == CarDriveS.EnumEnable.登记受理)
                SQLdata.ExecuteNonQuery("update CarS set Enable=" + (long)CarS.EnumEnable.Plan + " where Id=" + order.CarSId);
        }

        /// <summary>
        /// Sets the car's state from the record's Flag: 年审记录 gives 3, 事故赔偿 and 维修保养 give 2, and any
        /// other flag gives 0. The car row is updated in every case.
        /// </summary>
        internal static void Insert(CarHealthS order)
        {
            long carEnable = 0;
            switch (order.Flag)
            {
                case CarHealthS.EnumFlag.年审记录:
                    carEnable = 3;
                    break;
                case CarHealthS.EnumFlag.事故赔偿:
                case CarHealthS.EnumFlag.维修保养:
                    carEnable = 2;
                    break;
            }
            SQLdata.ExecuteNonQuery("update CarS set Enable=" + carEnable + " where Id=" + order.CarSId);
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Only a drive that was 登记受理 returns its car to state 0.
        /// </summary>
        internal static void ZuoFei(CarDriveS order)
        {
            if (order.Enable == CarDriveS.EnumEnable.登记受理)
                SQLdata.ExecuteNonQuery("update CarS set Enable=0 where Id=" + order.CarSId);
        }

        /// <summary>
        /// Approving a drive returns its car to CarS.EnumEnable.Init whatever the drive's state.
        /// </summary>
        internal static void ShenHe(CarDriveS order)
        {
            SQLdata.ExecuteNonQuery("update CarS set Enable=" + (long)CarS.EnumEnable.Init + " where Id=" + order.CarSId);
        }

        /// <summary>
        /// Deleting a record still in 登记受理 returns the car to Init; other records leave the car's
        /// state.
        /// </summary>
        internal static void Delete(CarHealthS order)
        {
            if (order.Enable == CarHealthS.EnumEnable.登记受理)
                SQLdata.ExecuteNonQuery("update CarS set Enable=" + (long)CarS.EnumEnable.Init + " where Id=" + order.CarSId);
        }

        /// <summary>
        /// Returns the car to Init, then books the cost as a 付款单 dated DateEnd; reading
        /// DateEnd.Value requires DateEnd to be set. CarUsePaySShenHe is passed as useShenHe, so
        /// when it is false the payment is approved at once.
        /// </summary>
        internal static void ShenHe(CarHealthS order)
        {
            SQLdata.ExecuteNonQuery("update CarS set Enable=" + (long)CarS.EnumEnable.Init + " where Id=" + order.CarSId);
            NewPayS(order.CorSId, order.Money, order.OrderNO, order.DateEnd.Value,
                PayS.EnumFlag.付款单, -1, false, order.Note, "400301",SysConfig.SysConfigParams.CarUsePaySShenHe);
        }

        internal static void Insert(CarOilS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Books the fuel cost as a 付款单 dated OrderDateTime, with the same CarUsePaySShenHe rule
        /// for approving at once.
        /// </summary>
        internal static void ShenHe(CarOilS order)
        {
            NewPayS(order.CorSId, order.Money, order.OrderNO, order.OrderDateTime,
                PayS.EnumFlag.付款单, -1, false, order.Note, "400301", SysConfig.SysConfigParams.CarUsePaySShenHe);
        }
        #endregion

        #region WuLiuS
        /// <summary>
        /// Only a positive Money creates a 付款单, keyed by _FullOrderNO; this handler raises
        /// ShenHeTableObject rather than InsertTableObject.
        /// </summary>
        internal static void Insert(WuLiuS order)
        {
            if(order.Money > 0.0)
            NewPayS(order.CorSId, order.Money, order._FullOrderNO,
            order.OrderDateTime, PayS.EnumFlag.付款单, -1, false, "物流费用", "4003");

            if (ShenHeTableObject != null)
                ShenHeTableObject(order);
        }

        /// <summary>
        /// Reverses any existing charge through ZuoFei before Insert books one for the current
        /// Money.
        /// </summary>
        internal static void Update(WuLiuS order)
        {
            ZuoFei(order);
            Insert(order);
        }

        internal static void ZuoFei(WuLiuS order)
        {
            // A logistics charge still in the draft state is deleted. An approved one is offset by
            // a new receipt for the amount that was paid. A record without a charge has nothing
            // to undo.
            PayS po = PayS.GetObjectByRelatedOrderNO(order._FullOrderNO);
            if(po?.Enable == PayS.EnumEnable.评估)
                po.Delete(po.TableName);
            else if (po?.Enable == PayS.EnumEnable.审核)
                NewPayS(order.CorSId, po.RealMoney, order._FullOrderNO, order.OrderDateTime, PayS.EnumFlag.收款单, -1, false, "物流费用(退款)", "4003");
            // Runs after the charge has been handled, whether or not a PayS was found.
            order.Delete(order.TableName);
        }

        /// <summary>
        /// Returns success when there is no related order or it has no logistics record. Otherwise
        /// CanNotDeleteStoreOrderS decides: set, it refuses with 当前订单已存在物流; clear, it voids the
        /// logistics record through ZuoFei and succeeds.
        /// </summary>
        private static DataTableS.EnumDatabaseStatus CheckWuLiuS(string relatedOrderNO)
        {
            if (string.IsNullOrEmpty(relatedOrderNO))
                return DataTableS.EnumDatabaseStatus.操作成功;
            var wuLiuS = WuLiuS.GetObjectByRelatedOrderNO(relatedOrderNO);
            if (wuLiuS == null)
                return DataTableS.EnumDatabaseStatus.操作成功;
            if (SysConfig.SysConfigParams.CanNotDeleteStoreOrderS)
                return DataTableS.EnumDatabaseStatus.当前订单已存在物流;
            else
            {
                ZuoFei(wuLiuS);
                return DataTableS.EnumDatabaseStatus.操作成功;
            }
        }
        #endregion

        #region WeiBaoS
        /// <summary>
        /// Books the contract Money as a 收款单 dated StartDateTime with the contract Flag as note; it
        /// is approved at once only under AutoMoney, and approving it puts the contract into effect
        /// in PayS ShenHe. The lines are then stamped with OrderNO and inserted.
        /// </summary>
        internal static void Insert(WeiBaoS order)
        {
            NewPayS(order.CorSId, order.Money, order.OrderNO,
                order.StartDateTime, PayS.EnumFlag.收款单, -1, false, order.Flag.ToString(), "300202", true);

            order.ProductInWeiBaoSList.ToList().ForEach(
                f =>
                {
                    f.OrderNO = order.OrderNO;
                    Checked(f.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
                });
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Rebuilds only the contract's lines; the receipt booked at Insert is left as it is and no
        /// event is raised.
        /// </summary>
        internal static void Update(WeiBaoS order)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSInWeiBaoS where OrderNO like '" + EscapeSql(order.OrderNO) + "'");
            order.ProductInWeiBaoSList.ToList().ForEach(
            f =>
            {
                f.OrderNO = order.OrderNO;
                Checked(f.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            });
        }

        /// <summary>
        /// Returns whether the contract may be deleted: true when no PayS refers to it, or when
        /// that PayS is still 评估, in which case the PayS is deleted first; any other payment state
        /// returns false.
        /// </summary>
        internal static bool Delete(WeiBaoS order)
        {
            var obj = SQLdata.ExecuteScalar("select Enable from PayS  where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'");
            if (obj == null)
                return true;
            if ((long)obj == (long)PayS.EnumEnable.评估)
            {
                SQLdata.ExecuteNonQuery("delete from PayS where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'");
                return true;
            }
            else
                return false;
        }
        #endregion

        #region AfterSaleServiceS
        internal static void Insert(AfterSaleServiceS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }

        internal static void Update(AfterSaleServiceS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }

        /// <summary>
        /// Charges only when the record's Enable equals the configured CalcMoneyAfterSaleServiceS
        /// state. The amount is JiaoTongFei plus FuWuFei (30 and 120 give a 150 收款单); a total of 0
        /// books nothing. The date is WanChengDateTime for 维护完工, otherwise HuiFangDateTime.
        /// </summary>
        internal static void ShenHe(AfterSaleServiceS order)
        {
            if (order.Enable != SysConfig.SysConfigParams.CalcMoneyAfterSaleServiceS)
                return;
            var money = order.JiaoTongFei + order.FuWuFei;
            NewPayS(order.CorSId, money, order.OrderNO,
                order.Enable == AfterSaleServiceS.EnumEnable.维护完工 ? order.WanChengDateTime.Value : order.HuiFangDateTime.Value,
                PayS.EnumFlag.收款单, -1, false, "售后维护收费", "300201", true);
        }
        #endregion

        #region RepairS
        /// <summary>
        /// Each repair line is stamped with the repair's OrderNO before it is inserted.
        /// </summary>
        internal static void Insert(RepairS order)
        {
            order.ProductInRepairSList.ToList().ForEach(
            f =>
            {
                f.OrderNO = order.OrderNO;
                Checked(f.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            });
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Deletes all lines of the repair by OrderNO, then Insert writes them again and raises
        /// InsertTableObject.
        /// </summary>
        internal static void Update(RepairS order)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSInRepairS where OrderNO like '" + EscapeSql(order.OrderNO) + "'");
            Insert(order);
        }

        /// <summary>
        /// Rewrites the lines through Update first, then books money only for the two closing
        /// states: 供应商坏件返回 gives a 付款单, 客户坏件取回 gives a 收款单, both dated EndDateTime. Other states
        /// book nothing.
        /// </summary>
        internal static void ShenHe(RepairS order)
        {
            Update(order);
            switch (order.Enable)
            {
                case RepairS.EnumEnable.供应商坏件返回:
                    if (order.Money != 0)
                        NewPayS(order.CorSId, order.Money, order.OrderNO,
                        order.EndDateTime.Value, PayS.EnumFlag.付款单, -1, false, order.Enable.ToString(), "400201", true);
                    break;
                case RepairS.EnumEnable.客户坏件取回:
                    if (order.Money != 0)
                        NewPayS(order.CorSId, order.Money, order.OrderNO,
                        order.EndDateTime.Value, PayS.EnumFlag.收款单, -1, false, order.Enable.ToString(), "300203", true);
                    break;
            }
        }

        /// <summary>
        /// Checks the stored row, not the in-memory Enable: a repair saved in either closing state
        /// returns false and keeps its lines; otherwise its lines are deleted and true is returned.
        /// </summary>
        internal static bool Delete(RepairS order)
        {
            var obj = SQLdata.ExecuteScalar("select Id from RepairS where Id=" + order.Id + " and (Enable=" + (long)RepairS.EnumEnable.客户坏件取回 +
                " or Enable=" + (long)RepairS.EnumEnable.供应商坏件返回 + ")");
            if (obj == null)
            {
                SQLdata.ExecuteNonQuery("delete from ProductSInRepairS where OrderNO like '" + EscapeSql(order.OrderNO) + "'");
                return true;
            }
            else
                return false;

        }
        #endregion

        #region PurchaseOrderS
        /// <summary>
        /// Saves the lines under the 采购单 flag; with AutoAuditor set, the order's own ShenHe is
        /// called before listeners are told about the insert.
        /// </summary>
        internal static void Insert(PurchaseOrderS order)
        {
            InsertProductSInOrderS(order.ProductSList, ProductSInOrderS.EnumFlag.采购单, order.OrderNO);
            if (SysConfig.SysConfigParams.AutoAuditor)
                Checked(order.ShenHe() == DataTableS.EnumDatabaseStatus.操作成功);
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Deletes every line of the order by OrderNO, then Insert rebuilds them and may
        /// auto-approve again.
        /// </summary>
        internal static void Update(PurchaseOrderS order)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSInOrderS where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'");
            Insert(order);
        }

        /// <summary>
        /// A 采购询价单 stops here with no event. A 采购订单 with a nonzero Advance books the advance as a
        /// 付款单 flagged as advance and creates its StoreOrderS in 预付款; every other case creates the
        /// StoreOrderS in 评估. Approving the advance payment later releases the StoreOrderS in PayS
        /// ShenHe.
        /// </summary>
        internal static void ShenHe(PurchaseOrderS order)
        {
            if (order.Flag == PurchaseOrderS.EnumFlag.采购询价单)
                return;
            if (order.Flag == PurchaseOrderS.EnumFlag.采购订单 && order.Advance != 0)
            {                
                NewPayS(order.CorSId, order.Advance, order.OrderNO,
                    order.OrderDateTime, PayS.EnumFlag.付款单, -1, true, order._FlagText, "400101");
                if (order.Advance != 0)
                    InsertStoreOrderS(order, StoreOrderS.EnumEnable.预付款);
            }
            else
                InsertStoreOrderS(order, StoreOrderS.EnumEnable.评估);
            if (ShenHeTableObject != null)
                ShenHeTableObject(order);
        }

        /// <summary>
        /// Acts only on orders in 预付款. Their advance PayS is expected to still be 评估; it is then
        /// marked 作废 and voided, and any other state only triggers a debug assertion.
        /// </summary>
        internal static void ZuoFei(PurchaseOrderS order)
        {
            if (order.Enable != PurchaseOrderS.EnumEnable.预付款)
                return;
            var payS = PayS.GetObjectByRelatedOrderNO(order.OrderNO);
            if (payS.Enable == PayS.EnumEnable.评估)
            {
                payS.Enable = PayS.EnumEnable.作废;
                payS.ZuoFei();
            }
            else
                Debug.Assert(false);
        }
        #endregion

        #region SalesOrderS
        /// <summary>
        /// Saves the lines under the 批发单 flag; with AutoAuditor set, the order is moved to 审核
        /// through UpdateTo before listeners are told about the insert.
        /// </summary>
        internal static void Insert(SalesOrderS order)
        {
            InsertProductSInOrderS(order.ProductSList, ProductSInOrderS.EnumFlag.批发单, order.OrderNO);
            if (SysConfig.SysConfigParams.AutoAuditor)
                Checked(order.UpdateTo(SalesOrderS.EnumEnable.审核) == DataTableS.EnumDatabaseStatus.操作成功);
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Deletes every line of the order by OrderNO, then Insert rebuilds them.
        /// </summary>
        internal static void Update(SalesOrderS order)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSInOrderS where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'");
            Insert(order);
        }

        /// <summary>
        /// Mirrors the purchase side: a 销售询价单 stops here, and a 销售订单 with a nonzero Advance books a
        /// 收款单 advance and a 预付款 StoreOrderS; otherwise the StoreOrderS starts in 评估. Points are
        /// then recorded through CalcVip, where a VipId of −1 falls back to the order's customer.
        /// </summary>
        internal static void ShenHe(SalesOrderS order)
        {
            if (order.Flag == SalesOrderS.EnumFlag.销售询价单)
                return;
            if (order.Flag == SalesOrderS.EnumFlag.销售订单 && order.Advance != 0)
            {
                NewPayS(order.CorSId, order.Advance, order.OrderNO,
                    order.OrderDateTime, PayS.EnumFlag.收款单, -1, true, order._FlagText, "300101");
                InsertStoreOrderS(order, StoreOrderS.EnumEnable.预付款);
            }
            else
                InsertStoreOrderS(order, StoreOrderS.EnumEnable.评估);
            CalcVip(order, order.VipId);
            if (ShenHeTableObject != null)
                ShenHeTableObject(order);
        }

        /// <summary>
        /// Acts only on orders in 预付款. Any advance PayS not yet in 审核 is marked 作废 and voided, and
        /// the order's pending points are removed; an approved payment only triggers a debug
        /// assertion.
        /// </summary>
        internal static void ZuoFei(SalesOrderS order)
        {
            if (order.Enable != SalesOrderS.EnumEnable.预付款)
                return;
            var payS = PayS.GetObjectByRelatedOrderNO(order.OrderNO);
            if (payS.Enable != PayS.EnumEnable.审核)
            {
                payS.Enable = PayS.EnumEnable.作废;
                payS.ZuoFei();
                CalcVipZuoFei(order.OrderNO);
            }
            else
                Debug.Assert(false);
        }
        #endregion

        #region StoreOrderS
        /// <summary>
        /// Writes one movement row per line in the order's store at _TempPrice with average 0; a
        /// 出库单 stores a negative quantity. Balances change only in ShenHe.
        /// </summary>
        internal static void Insert(StoreOrderS order)
        {
            order.ProductSList.ToList().ForEach(p => InsertProductSIO(-1, p.Id, order.OrderDateTime, order.OrderNO,
                order.StoreSId, 0, p._TempPrice, order.Flag == StoreOrderS.EnumFlag.出库单 ? -p._TempQuantity : p._TempQuantity,p._SerialNumber));

            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// The first two characters of RelatedOrderNO pick the source: CG purchase, PF sales, LS
        /// store request. A missing number gives a null prefix, which goes to default like any
        /// unknown prefix.
        /// </summary>
        internal static void ShenHe(StoreOrderS order)
        {
            string prefix = null;
            if (!string.IsNullOrEmpty(order.RelatedOrderNO))
                prefix = order.RelatedOrderNO.Substring(0, 2);
            switch (prefix)
            {
                case "CG":
                    // The source order is set to 入账 before stock and money are handled.
                    var purchaseOrderS = PurchaseOrderS.GetObject(order.RelatedOrderNO);
                    purchaseOrderS.UpdateEnable(PurchaseOrderS.EnumEnable.入账);
                    switch (purchaseOrderS.Flag)
                    {
                        case PurchaseOrderS.EnumFlag.采购订单:
                        case PurchaseOrderS.EnumFlag.赠品入库单:
                            CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, true);
                            // The payment leaves out the advance already paid: Money 1000 with
                            // Advance 300 books 700, and Money equal to Advance books nothing
                            // because NewPayS skips zero.
                            NewPayS(purchaseOrderS.CorSId, purchaseOrderS.Money - purchaseOrderS.Advance,
                                order.RelatedOrderNO, purchaseOrderS.OrderDateTime, PayS.EnumFlag.付款单, purchaseOrderS.InvoiceType, false,order.Flag.ToString(), "400101");
                            break;
                        case PurchaseOrderS.EnumFlag.采购退货单:
                            // A purchase return takes the goods out of stock and books the same
                            // Money − Advance as a 收款单.
                            CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, false);
                            NewPayS(purchaseOrderS.CorSId, purchaseOrderS.Money - purchaseOrderS.Advance,
                                order.RelatedOrderNO, purchaseOrderS.OrderDateTime, PayS.EnumFlag.收款单, purchaseOrderS.InvoiceType, false, order.Flag.ToString(), "30010103");
                            break;
                    }
                    // Runs for every purchase flag, returns included, and changes prices only when
                    // LastPurchasePrice is set.
                    UpdateLastPurchasePrice(order);
                    break;
                case "PF":
                    var salesOrderS = SalesOrderS.GetObject(order.RelatedOrderNO);
                    salesOrderS.UpdateEnable(SalesOrderS.EnumEnable.入账);
                    switch (salesOrderS.Flag)
                    {
                        case SalesOrderS.EnumFlag.销售订单:
                        case SalesOrderS.EnumFlag.赠品出库单:
                            CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, false);
                            // As on the purchase side, the receipt leaves out the advance already
                            // received.
                            NewPayS(salesOrderS.CorSId, salesOrderS.Money - salesOrderS.Advance,
                                order.RelatedOrderNO, salesOrderS.OrderDateTime, PayS.EnumFlag.收款单, salesOrderS.InvoiceType, false, order.Flag.ToString(), "300101");
                            break;
                        case SalesOrderS.EnumFlag.销售退货单:
                            CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, true);
                            // A sales return books the full Money as a 付款单; no advance is
                            // subtracted here.
                            NewPayS(salesOrderS.CorSId, salesOrderS.Money,
                                order.RelatedOrderNO, salesOrderS.OrderDateTime, PayS.EnumFlag.付款单, salesOrderS.InvoiceType, false, order.Flag.ToString(), "40010103");
                            break;
                    }
                    break;
                case "LS":
                    // The store request is set to Enable=2, and stock moves in or out by this
                    // order's own Flag.
                    SQLdata.ExecuteNonQuery("update PosRequestS set Enable=2 where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                    CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, order.Flag == StoreOrderS.EnumFlag.入库单);
                    break;                    
                default:
                    CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, order.Flag == StoreOrderS.EnumFlag.入库单);
                    break;
            }
            // Runs for every prefix: the related logistics record is set to Enable=1 and all
            // movement rows of this order are enabled and set to its store. This also reaches rows
            // that CalcProductSInStoreS does not stamp, such as a parent product's row when only
            // its components were stamped.
            SQLdata.ExecuteNonQuery(new string[]{
            "update WuLiuS set Enable=1 where RelatedOrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'",
            "update ProductSIO set Enable=1 ,StoreSId=" +order.StoreSId +" where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'"});
            if (ShenHeTableObject != null)
                ShenHeTableObject(order);
        }

        /// <summary>
        /// Voids a store order and undoes its effect on the source order, returning 当前订单已存在物流
        /// without changing anything when CheckWuLiuS refuses. Stock balances are not touched here.
        /// </summary>
        internal static DataTableS.EnumDatabaseStatus ZuoFei(StoreOrderS order)
        {
            DataRow dataRow = null;
            string prefix = null;
            if (!string.IsNullOrEmpty(order.RelatedOrderNO))
                prefix = order.RelatedOrderNO.Substring(0, 2);
            switch (prefix)
            {
                case "LS":
                    // Puts the store request back to Enable=0, undoing the Enable=2 set by ShenHe.
                    SQLdata.ExecuteNonQuery("update PosRequestS set Enable=0 where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                    break;
                case "PF":
                    // Only the outbound side of a sales order can carry logistics or an advance; a
                    // sales-return store order only resets the sales order and messages its
                    // approver.
                    if (order.Flag == StoreOrderS.EnumFlag.出库单)
                    {
                        if (CheckWuLiuS(order.RelatedOrderNO) != DataTableS.EnumDatabaseStatus.操作成功)
                            return DataTableS.EnumDatabaseStatus.当前订单已存在物流;
                        dataRow = SQLdata.GetDataRow("select AuditorUserSId,CorSId,Advance,OrderDateTime from " +
                            "SalesOrderS where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'", "Id", true);
                        // With an advance, the sales order goes to Enable=3 and the advance is
                        // refunded as a 付款单; without one, UpdateEnableTo0 resets the order and
                        // sends a rejection message.
                        if ((double)dataRow["Advance"] != 0)
                        {
                            SQLdata.ExecuteNonQuery("update SalesOrderS set Enable=3 WHERE OrderNO like '" +
                                EscapeSql(order.RelatedOrderNO) + "'");
                            // OrderDateTime is stored as 14-digit text in yyyyMMddHHmmss form and
                            // is parsed back so the refund carries the order's date.
                            var orderDateTime = DateTime.ParseExact(dataRow["OrderDateTime"] as string, "yyyyMMddHHmmss", null);
                            NewPayS((long)dataRow["CorSId"], (double)dataRow["Advance"],
                                order.RelatedOrderNO, orderDateTime, PayS.EnumFlag.付款单, -1, false, "预付款退款", "3001");
                            SQLdata.ExecuteNonQuery("update SalesOrderS set Enable=3" +
                                " where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                            // The auditor who approved the sales order is told, by the logged-in
                            // user's name, that the request was voided.
                            NewMessage((long)dataRow["AuditorUserSId"], UserS.LoginUser.Name + " 作废了你的单号:" + order.RelatedOrderNO + " 出入库的请求");
                        }
                        else
                            UpdateEnableTo0("SalesOrderS", order.RelatedOrderNO, (long)dataRow["AuditorUserSId"]);
                    }
                    else
                    {
                        dataRow = SQLdata.GetDataRow("select AuditorUserSId,CorSId,Advance,OrderDateTime from " +
                            "SalesOrderS where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'", "Id", true);
                        UpdateEnableTo0("SalesOrderS", order.RelatedOrderNO, (long)dataRow["AuditorUserSId"]);
                    }
                    break;
                case "CG":
                    // Mirrors the sales branch for purchases: only the inbound side checks
                    // logistics and refunds an advance, here as a 收款单 because the supplier pays it
                    // back.
                    if (order.Flag == StoreOrderS.EnumFlag.入库单)
                    {
                        if (CheckWuLiuS(order.RelatedOrderNO) != DataTableS.EnumDatabaseStatus.操作成功)
                            return DataTableS.EnumDatabaseStatus.当前订单已存在物流;
                        dataRow = SQLdata.GetDataRow("select AuditorUserSId,CorSId,Advance,OrderDateTime from " +
                            "PurchaseOrderS where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'", "Id", true);
                        if ((double)dataRow["Advance"] != 0)
                        {
                            SQLdata.ExecuteNonQuery("update PurchaseOrderS set Enable=3" +
                                " WHERE OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                            var orderDateTime = DateTime.ParseExact(dataRow["OrderDateTime"] as string, "yyyyMMddHHmmss", null);
                            NewPayS((long)dataRow["CorSId"], (double)dataRow["Advance"],
                                order.RelatedOrderNO, orderDateTime, PayS.EnumFlag.收款单, -1, false, "预付款退款", "4001");
                            SQLdata.ExecuteNonQuery("update PurchaseOrderS set Enable=3" +
                                " where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                            NewMessage((long)dataRow["AuditorUserSId"], UserS.LoginUser.Name + " 作废了你的单号:" + order.RelatedOrderNO + " 出入库的请求");
                        }
                        else
                            UpdateEnableTo0("PurchaseOrderS", order.RelatedOrderNO, (long)dataRow["AuditorUserSId"]);
                    }
                    else
                    {
                        dataRow = SQLdata.GetDataRow("select AuditorUserSId,CorSId,Advance,OrderDateTime from " +
                            "PurchaseOrderS where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'", "Id", true);
                        UpdateEnableTo0("PurchaseOrderS", order.RelatedOrderNO, (long)dataRow["AuditorUserSId"]);
                    }
                    break;
            }
            // Runs for every prefix, including none: the order's movement rows and the store order
            // row itself are deleted.
            SQLdata.ExecuteNonQuery(new[] { "delete from ProductSIO where RelatedOrderNO like '" + EscapeSql(order.OrderNO) + "'",
                "delete from StoreOrderS where Id=" + order.Id });
            return DataTableS.EnumDatabaseStatus.操作成功;
        }
        #endregion

        #region PayS
        internal static void Insert(PayS order)
        {
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Approves a payment document and moves the money. Other-fee documents first save their
        /// detail lines; the amount is rounded to DecimalPlaces; 付款单 and 其它费用支出单 count as money
        /// out. With useCorSMoney the customer's CorS.Money balance is used before the bank
        /// account.
        /// </summary>
        internal static void ShenHe(PayS order, bool useCorSMoney)
        {
            if (order.Flag == PayS.EnumFlag.其它费用收入单 || order.Flag == PayS.EnumFlag.其它费用支出单)
                InsertDetailInPayS(order);
            var realMoney = Math.Round(order.RealMoney, SysConfig.SysConfigParams.DecimalPlaces);
            var isFuKuan = order.Flag == PayS.EnumFlag.付款单 || order.Flag == PayS.EnumFlag.其它费用支出单;
            var toBankMoney = realMoney;
            var oldCorsMoney = 0.0;
            if (useCorSMoney)
            {
                oldCorsMoney = CorS.GetMoney(order.CorSId);
                if (isFuKuan)
                {
                    // For money out, only a negative customer balance offsets the payment. Amount
                    // 100 with balance −150 gives −50, so only the balance rises to −50. Balance
                    // −30 gives 70: the bank pays 70 and the balance is cleared by +30. A positive
                    // balance counts as 0, so the bank pays all 100.
                    if (oldCorsMoney > 0)
                        oldCorsMoney = 0;
                    toBankMoney = oldCorsMoney + toBankMoney;
                    if (toBankMoney <= 0)
                        UpdateCorSMoneyMoneyForPayS(order.CorSId, realMoney);
                    else
                    {
                        UpdateBalanceMoneyForPayS(order.BankId, -toBankMoney);
                        UpdateCorSMoneyMoneyForPayS(order.CorSId, -oldCorsMoney);
                    }
                }
                else
                {
                    // Receipt example: amount 100 with balance 150 gives 50, which is 0 or more,
                    // so the balance drops by 100. With a balance of 30 the result is -70. The
                    // balance is cleared by -30 and the bank rises by the other 70.
                    if (oldCorsMoney < 0) oldCorsMoney = 0;
                    toBankMoney = oldCorsMoney - toBankMoney;
                    if (toBankMoney >= 0)
                        UpdateCorSMoneyMoneyForPayS(order.CorSId, -realMoney);
                    else
                    {
                        UpdateBalanceMoneyForPayS(order.BankId, -toBankMoney);
                        UpdateCorSMoneyMoneyForPayS(order.CorSId, -oldCorsMoney);
                    }
                }
            }
            else
                UpdateBalanceMoneyForPayS(order.BankId, isFuKuan ? -realMoney : realMoney);
            // An approved receipt puts its maintenance contract into effect.
            if (order.Flag == PayS.EnumFlag.收款单)
                SQLdata.ExecuteNonQuery("update WeiBaoS set Enable=@p0 where OrderNO=@p1 and Enable=@p2",
                    new object[] { (long)WeiBaoS.EnumEnable.合同生效, order.RelatedOrderNO, (long)WeiBaoS.EnumEnable.评估 });
            // Approving an advance releases the related store orders to Enable=0 and sets the
            // purchase (CG) or sales (PF) order to Enable=1; other prefixes update only the store
            // orders.
            if (order.Advance)
            {
                Debug.Assert(!string.IsNullOrEmpty(order.RelatedOrderNO));
                SQLdata.ExecuteNonQuery("update StoreOrderS set Enable=0 where RelatedOrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                if (order.RelatedOrderNO.StartsWith("CG"))
                    SQLdata.ExecuteNonQuery("update PurchaseOrderS set Enable=1" +
                        " where  OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
                else if (order.RelatedOrderNO.StartsWith("PF"))
                    SQLdata.ExecuteNonQuery("update SalesOrderS set Enable=1" +
                        " where  OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
            }
            // Confirms any pending points for a sales order before approval listeners run.
            CalcVipByPay(order);
            if (ShenHeTableObject != null)
                ShenHeTableObject(order);
        }
        #endregion

        #region PosOrderS
        /// <summary>
        /// Applies a POS order that was recorded elsewhere: the stock lines are read back from
        /// existing ProductSIO rows, so no movement rows are written here. Points update the
        /// customer's total without a VipIO row, and no event is raised.
        /// </summary>
        internal static void InsertOffline(PosOrderS order)
        {
            CalcProductSInStoreSOffline(ProductSIO.GetProductS(order.OrderNO), order.StoreSId, order.Flag == PosOrderS.EnumFlag.POS退货单);
            // A POS sale adds Money to the cash account; any other flag takes it out.
            UpdateBalanceMoneyForPayS(DbDefine.cashBankId, order.Flag == PosOrderS.EnumFlag.POS销售单 ? order.Money : -order.Money);
            CalcVipOffline(order.ProductSList, order.CorSId, order.OrderDateTime, order.OrderNO, VipIO.EnumEnable.入账, order.Flag == PosOrderS.EnumFlag.POS退货单);            
        }

        /// <summary>
        /// Writes a movement row per line, then applies stock, cash and points, which are confirmed
        /// at once, plus gift rows for sales with a gift user.
        /// </summary>
        internal static void Insert(PosOrderS order)
        {
            foreach (var p in order.ProductSList)
                InsertProductSIO(order.CorSId, p.Id, order.OrderDateTime, order.OrderNO, order.StoreSId,
                    ProductSInStoreS.GetAveragePrice(p.Id, order.StoreSId), p._TempPrice, order.Flag == PosOrderS.EnumFlag.POS销售单 ? -p._TempQuantity : p._TempQuantity,p._SerialNumber);
            // A return puts goods back into stock (ruku true); a sale takes them out.
            CalcProductSInStoreS(order.ProductSList, order.StoreSId, order.OrderNO, order.Flag == PosOrderS.EnumFlag.POS退货单);
            UpdateBalanceMoneyForPayS(DbDefine.cashBankId, order.Flag == PosOrderS.EnumFlag.POS销售单 ? order.Money : -order.Money);
            CalcVip(order);
            if (order.Flag == PosOrderS.EnumFlag.POS销售单 && order.ZengSongUserSId != -1)
                SavePosZengSong(order);
            if (InsertTableObject != null)
                InsertTableObject(order);
        }

        /// <summary>
        /// Only reloads listener lists; no stock, money or points are recalculated.
        /// </summary>
        internal static void Update(PosOrderS order)
        {
            if (ReloadTableList != null)
                ReloadTableList(order);
        }   
        #endregion   

        /// <summary>
        /// Resets the named table's order to Enable=0 and sends the approver a message, in the
        /// logged-in user's name, saying the request was refused; tableName goes into the SQL as
        /// given.
        /// </summary>
        private static void UpdateEnableTo0(string tableName, string relatedOrderNO, long userSId)
        {
            SQLdata.ExecuteNonQuery("update " + tableName + " set Enable=0 where OrderNO like '" + EscapeSql(relatedOrderNO) + "'");
            NewMessage(userSId, UserS.LoginUser.Name + " 拒绝了你的单号:" + relatedOrderNO + " 出入库的请求");
        }

        #region CPU
        /// <summary>
        /// Creates the StoreOrderS for an approved or advance-paid purchase order in the purchase's
        /// store. A 采购退货单 becomes a 出库单 and every other flag a 入库单.
        /// </summary>
        private static void InsertStoreOrderS(PurchaseOrderS order, StoreOrderS.EnumEnable enable)
        {
            Debug.Assert(order.Enable == PurchaseOrderS.EnumEnable.审核 || order.Enable == PurchaseOrderS.EnumEnable.预付款);
            Checked(new StoreOrderS
            {
                Enable = enable,
                StoreSId = order.StoreSId,
                RelatedOrderNO = order.OrderNO,
                ArrivalDateTime = order.ArrivalDateTime,
                OrderDateTime = order.OrderDateTime,
                UserSId = order.AuditorUserSId,
                CorSId = order.CorSId,
                Address = order.Address,
                Flag = order.Flag == PurchaseOrderS.EnumFlag.采购退货单 ? StoreOrderS.EnumFlag.出库单 : StoreOrderS.EnumFlag.入库单,
                ProductSList = order.ProductSList,                
            }.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
        }

        /// <summary>
        /// Same for sales, with the direction reversed: a 销售退货单 comes back in as a 入库单 and anything
        /// else goes out as a 出库单. No StoreSId is taken from the sales order here.
        /// </summary>
        private static void InsertStoreOrderS(SalesOrderS order, StoreOrderS.EnumEnable enable)
        {
            Debug.Assert(order.Enable == SalesOrderS.EnumEnable.审核 || order.Enable == SalesOrderS.EnumEnable.预付款);
            Checked(new StoreOrderS
            {
                Enable = enable,
                RelatedOrderNO = order.OrderNO,
                ArrivalDateTime = order.ArrivalDateTime,
                OrderDateTime = order.OrderDateTime,
                UserSId = order.AuditorUserSId,
                CorSId = order.CorSId,
                Address = order.Address,
                Flag = order.Flag == SalesOrderS.EnumFlag.销售退货单 ? StoreOrderS.EnumFlag.入库单 : StoreOrderS.EnumFlag.出库单,
                ProductSList = order.ProductSList,
            }.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
        }

        /// <summary>
        /// Turns a 配送单 into a StoreOrderS. When the request is 门店入账, the goods are received into
        /// the store whose ShopFlag matches and the order is approved at once; otherwise an
        /// outbound order is created and left for approval.
        /// </summary>
        private static void InsertStoreOrderS(PosRequestS order)
        {
            Debug.Assert(order.Flag == PosRequestS.EnumFlag.配送单);
            var storeOrder = new StoreOrderS{
                RelatedOrderNO=order.OrderNO,
                UserSId=order.UserSId,
                Address=order._ShopAddress,
                ProductSList=order.ProductSList
            };
            if (order.Enable == PosRequestS.EnumEnable.门店入账)
            {
                storeOrder.Flag = StoreOrderS.EnumFlag.入库单;
                var obj = SQLdata.ExecuteScalar("select Id from StoreS where ShopFlag like '" + EscapeSql(order.ShopFlag) + "'");
                Debug.Assert(obj != null);
                storeOrder.StoreSId = (long)obj;
                Checked(storeOrder.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
                Checked(storeOrder.ShenHe() == DataTableS.EnumDatabaseStatus.操作成功);
            }
            else
            {
                storeOrder.Flag = StoreOrderS.EnumFlag.出库单;
                Checked(storeOrder.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            }            
        }

        /// <summary>
        /// Lines whose product Id is −1 are skipped. Every item in the list must be a ProductS,
        /// because the foreach casts each one.
        /// </summary>
        private static void InsertProductSInOrderS(IList productSList, ProductSInOrderS.EnumFlag flag, string relatedOrderNO)
        {
            foreach (ProductS p in productSList)
            {
                if (p.Id == -1)
                    continue;
                Checked(new ProductSInOrderS
                {
                    Flag = flag,
                    Price = p._TempPrice,
                    ProductSId = p.Id,
                    Quantity = p._TempQuantity,
                    RelatedOrderNO = relatedOrderNO,
                }.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            }
        }

        /// <summary>
        /// Stamps each fee detail with the payment's OrderNO; a detail is expected to be new (Id
        /// −1), and the result of its Insert is not checked.
        /// </summary>
        private static void InsertDetailInPayS(PayS order)
        {           
            foreach (DetailInPayS d in order._PayDetail)
            {
                d.RelatedOrderNO = order.OrderNO;
                Debug.Assert(d.Id == -1);
                
                d.Insert();
            }
        }

        /// <summary>
        /// Builds and inserts one ProductSIO row from the given values. The caller sets the sign of
        /// quantity: negative for goods leaving the store.
        /// </summary>
        private static ProductSIO InsertProductSIO(long corSId, long productSId, DateTime dateTime, string relatedOrderNO, long storeSId,
            double averagePrice, double price, double quantity,string serialNumber)
        {
            Debug.Assert(productSId != -1L);
            var po = new ProductSIO();
            po.ProductSId = productSId;
            po.Quantity = quantity;
            po.Price = price;
            po.AveragePrice = averagePrice;
            po.CorSId = corSId;
            po.RelatedOrderNO = relatedOrderNO;
            po.StoreSId = storeSId;
            po.OrderDateTime = dateTime;
            po.SerialNumber = serialNumber;
            Checked(po.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            return po;
        }

        /// <summary>
        /// A 物料 product is expanded into its component list recursively, so balances are kept for
        /// components rather than the assembled item; each stocked product then gets its balance
        /// updated and its movement rows stamped.
        /// </summary>
        private static void CalcProductSInStoreS(ObservableCollection<ProductS> productSList, long storeSId, string ioOrderNO, bool ruku)
        {           
            foreach (var p in productSList)
            {
                if (p.IsWuLiao)
                    CalcProductSInStoreS(p._WuLiaoQingDan, storeSId, ioOrderNO, ruku);
                else
                {
                    var productInStoreS = CreateProductSInStoreS(p, storeSId, ruku);
                    // Stamps the movement rows of this document with the current time, the enabled
                    // state and the average price just worked out (0 for a product kept out of stock).
                    SQLdata.ExecuteNonQuery("update ProductSIO set OrderDateTime='" + DateTime.Now.ToString("yyyyMMddHHmmss")
                        + "',Enable=1,AveragePrice=" + (productInStoreS == null ? 0 : productInStoreS.AveragePrice) + " where RelatedOrderNO like '" + EscapeSql(ioOrderNO) + "' and ProductSId=" + p.Id);
                }
            }
        }

        /// <summary>
        /// Moves transfer quantities between two stores. The destination's average is reweighted:
        /// 10 on hand at 5 plus 6 in at 8 gives 16 at (50 + 48) / 16 = 6.125; a resulting quantity
        /// of 0 gives average 0. The source loses the quantity through a subquery and keeps its
        /// average. Destination rows are saved per line, while the movement and source statements
        /// run together at the end.
        /// </summary>
        private static void CalcProductSInStoreSForAllocationS(ObservableCollection<ProductS> productSList,
            long storeSOutId, long storeSInId, string ioOrderNO)
        {
            var list = new List<string>();
            foreach (var p in productSList)
            {                
                var productInStoreS = ProductSInStoreS.GetObject(p.Id, storeSInId);
                if (productInStoreS == null)
                {
                    productInStoreS = new ProductSInStoreS();
                    productInStoreS.ProductSId = p.Id;
                    productInStoreS.StoreSId = storeSInId;
                    productInStoreS.Quantity = p._TempQuantity;
                    productInStoreS.AveragePrice = p._TempPrice;
                    Checked(productInStoreS.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
                }
                else
                {
                    var newQuantity = productInStoreS.Quantity + p._TempQuantity;
                    if (newQuantity == 0)
                        productInStoreS.AveragePrice = 0;
                    else
                        productInStoreS.AveragePrice = (productInStoreS.AveragePrice *
                        productInStoreS.Quantity + p._TempQuantity * p._TempPrice) / newQuantity;
                    productInStoreS.Quantity = newQuantity;
                    productInStoreS.Update();                    
                }
                list.Add("update ProductSIO set OrderDateTime='" + DateTime.Now.ToString("yyyyMMddHHmmss") + "',Enable=1,AveragePrice="
                + productInStoreS.AveragePrice + " where StoreSId=" + storeSInId + " and RelatedOrderNO like '" + EscapeSql(ioOrderNO) + "' and ProductSId=" + p.Id);
                list.Add("update ProductSIO set OrderDateTime='" + DateTime.Now.ToString("yyyyMMddHHmmss") + "',Enable=1,AveragePrice="
                    + p._AveragePrice + " where StoreSId=" + storeSOutId + " and RelatedOrderNO like '" + EscapeSql(ioOrderNO) + "' and ProductSId=" + p.Id);

                list.Add("update ProductSInStoreS set Quantity=(select Quantity from ProductSInStoreS where StoreSId="
                    + storeSOutId + " and ProductSId=" + p.Id + ")-" + p._TempQuantity
                    + " where StoreSId=" + storeSOutId + " and ProductSId=" + p.Id);
            }
            SQLdata.ExecuteNonQuery(list.ToArray());
        }

        /// <summary>
        /// Same recursion as CalcProductSInStoreS, but only balances are updated; no movement rows
        /// are stamped.
        /// </summary>
        private static void CalcProductSInStoreSOffline(ObservableCollection<ProductS> productSList, long storeSId, bool ruku)
        {            
            foreach (var p in productSList)
            {
                if (p.IsWuLiao)
                    CalcProductSInStoreSOffline(p._WuLiaoQingDan, storeSId, ruku);
                else
                    CreateProductSInStoreS(p, storeSId, ruku);
            }
        }

        /// <summary>
        /// Returns null for 免库存 products, which keep no stock. Otherwise it creates or updates the
        /// balance row in the store, with the quantity signed by direction.
        /// </summary>
        private static ProductSInStoreS CreateProductSInStoreS(ProductS p, long storeSId, bool ruku)
        {
            Debug.Assert(!p.IsWuLiao);
            if (p.Flag == ProductS.EnumFlag.免库存)
                return null;
            var productInStoreS = ProductSInStoreS.GetObject(p.Id, storeSId);
            if (productInStoreS == null)
            {
                productInStoreS = new ProductSInStoreS();
                productInStoreS.ProductSId = p.Id;
                productInStoreS.StoreSId = storeSId;
                // A new row starts at the moved quantity and the line price as average; for an
                // issue both are negated, so the first row for an item issued from an empty store
                // carries a negative average.
                productInStoreS.Quantity = ruku ? p._TempQuantity : -p._TempQuantity;
                productInStoreS.AveragePrice = p._TempPrice;
                if(!ruku)
                    productInStoreS.AveragePrice = -productInStoreS.AveragePrice;
                Checked(productInStoreS.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            }
            else
            {
                var newQuantity = productInStoreS.Quantity + (ruku ? p._TempQuantity : -p._TempQuantity);
                if (ruku)
                {
                    // With no stock on hand before or after the receipt the incoming price becomes
                    // the average, so the formula never divides by zero.
                    if (productInStoreS.Quantity == 0 || newQuantity == 0)
                        productInStoreS.AveragePrice = p._TempPrice;
                    else
                        productInStoreS.AveragePrice = (productInStoreS.AveragePrice * productInStoreS.Quantity + p._TempQuantity * p._TempPrice) / newQuantity;
                }
                else
                {
                    // An issue leaves the average unchanged unless stock goes negative: issuing 5
                    // with 3 on hand leaves −2 at the issue price.
                    if(newQuantity < 0)
                        productInStoreS.AveragePrice = p._TempPrice;
                }
                productInStoreS.Quantity = newQuantity;
                Checked(productInStoreS.Update() == DataTableS.EnumDatabaseStatus.操作成功);
            }
            return productInStoreS;
        }

        private static void CalcVip(SalesOrderS order,long corSId)
        {
            // Only sales orders earn points and only sales returns take them off. Points from a sales
            // document start unconfirmed and are confirmed when payment is approved.
            if (order.Flag == SalesOrderS.EnumFlag.销售订单 || order.Flag == SalesOrderS.EnumFlag.销售退货单)
                CalcVipByProductS(order.ProductSList, corSId == -1 ? order.CorSId : corSId, order.OrderDateTime, order.OrderNO, VipIO.EnumEnable.评估, order.Flag == SalesOrderS.EnumFlag.销售退货单);
        }

        /// <summary>
        /// POS points are 入账 at once, so the customer's total changes immediately.
        /// </summary>
        private static void CalcVip(PosOrderS order)
        {
            CalcVipByProductS(order.ProductSList, order.CorSId, order.OrderDateTime, order.OrderNO, VipIO.EnumEnable.入账, order.Flag == PosOrderS.EnumFlag.POS退货单);
        }

        private static void CalcVipOffline(IList<ProductS> productSList, long corSId, DateTime orderDateTime, string orderNO, VipIO.EnumEnable enable, bool isReturn)
        {
            // Returns without any change unless the customer has VipUsed=1, a VipDateEnd not
            // earlier than today as yyyyMMdd000000 text, and a VIP class row in UniqueS with the
            // 会员分类 flag and BoolValue=1.
            var dataRow = SQLdata.GetDataRow("select  VipRemainIntegral from CorS where Id=" + corSId
                + " and VipUsed=1 and   VipDateEnd  >='" + DateTime.Now.ToString("yyyyMMdd000000")
                + "' and VipUniqueSId in (select Id from UniqueS where Flag=" + (long)UniqueS.EnumFlag.会员分类
                + " and BoolValue=1)");
            if (dataRow == null)
                return;
            var sum = 0.0;
            foreach (var p in productSList)
                if (p.IsScore)
                    sum += p._TempSum / SysConfig.SysConfigParams.ScoreValue;
            // Points are item sum divided by ScoreValue, summed over scored items only. A sale adds
            // them to the stored total and a return takes them off. Example: with 50 points, a sale
            // of 20 gives 70 and a return of 20 gives 30.
            sum = (double)dataRow["VipRemainIntegral"] + (isReturn ? -sum : sum);
            // Only the total is written; the orderNO, orderDateTime and enable parameters are not
            // used.
            SQLdata.ExecuteNonQuery("update CorS set  VipRemainIntegral=" + sum + " where Id=" + corSId);
        }

        /// <summary>
        /// Only pending (评估) point rows of the order are deleted; points already confirmed stay on
        /// the customer.
        /// </summary>
        private static void CalcVipZuoFei(string orderNO)
        {
            SQLdata.ExecuteNonQuery("delete from VipIO where Enable=" + (long)VipIO.EnumEnable.评估 + " and OrderNO like '" + EscapeSql(orderNO) + "'");
        }

        private static void CalcVipByProductS(IList<ProductS> productSList, long corSId, DateTime orderDateTime, string orderNO, VipIO.EnumEnable enable, bool isReturn)
        {
            // Uses the same VIP eligibility test as CalcVipOffline; a customer who fails it gets
            // neither a VipIO row nor a total change.
            var dataRow = SQLdata.GetDataRow("select  VipRemainIntegral from CorS where Id=" + corSId
                + " and VipUsed=1 and   VipDateEnd    >='" + DateTime.Now.ToString("yyyyMMdd000000")
                + "' and VipUniqueSId in (select Id from UniqueS where Flag=" + (long)UniqueS.EnumFlag.会员分类
                + " and BoolValue=1)");
            if (dataRow == null)
                return;
            var sum = 0.0;
            foreach (var p in productSList)
                if (p.IsScore)
                    sum += p._TempSum / SysConfig.SysConfigParams.ScoreValue;
            // A return takes off the points that a sale of the same goods adds.
            sum = (double)dataRow["VipRemainIntegral"] + (isReturn ? -sum : sum);
            // The VipIO row records the points this order earns. Pending (评估) points reach the
            // customer's total only when CalcVipByPay confirms them.
            CreateVip(corSId, orderDateTime, orderNO, enable, sum - (double)dataRow["VipRemainIntegral"]);
            if (enable == VipIO.EnumEnable.入账)
                SQLdata.ExecuteNonQuery("update CorS set  VipRemainIntegral=" + sum + " where Id=" + corSId);
        }

        /// <summary>
        /// Only payments whose RelatedOrderNO starts with PF, which are sales orders, can confirm
        /// points.
        /// </summary>
        private static void CalcVipByPay(PayS order)
        {
            if (string.IsNullOrEmpty(order.RelatedOrderNO) || !order.RelatedOrderNO.StartsWith("PF"))
                return;
            // Pending points are confirmed once, by the first approved payment of the order while
            // its VipIO row is still pending. Its VipIntegral is then added to the customer's total.
            var dataRow = SQLdata.GetDataRow("select * from VipIO where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
            if (dataRow == null || (long)dataRow["Enable"] != (long)VipIO.EnumEnable.评估)
                return;
            // The row is confirmed, then its VipIntegral (negative for a return) is added to the
            // customer's stored total in one UPDATE that reads the current value.
            SQLdata.ExecuteNonQuery("update VipIO set Enable=1 where OrderNO like '" + EscapeSql(order.RelatedOrderNO) + "'");
            SQLdata.ExecuteNonQuery("update CorS set VipRemainIntegral=((select VipRemainIntegral from CorS where Id="
                + dataRow["CorSId"] + ")+" + dataRow["VipIntegral"] + ") where Id=" + dataRow["CorSId"]);
        }
        
        /// <summary>
        /// Writes one VipIO row; callers pass the signed change in points, not the new total.
        /// </summary>
        private static void CreateVip(long corSId, DateTime orderDateTime, string orderNO, VipIO.EnumEnable enable, double vipIntegral)
        {
            Checked(new VipIO
            {
                CorSId = corSId,
                Enable = enable,
                OrderDateTime = orderDateTime,
                OrderNO = orderNO,
                VipIntegral = vipIntegral
            }.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
        }

        /// <summary>
        /// When LastPurchasePrice is set, each line's _TempPrice becomes the product's
        /// PurchasePrice.
        /// </summary>
        private static void UpdateLastPurchasePrice(StoreOrderS order)
        {
            if (!SysConfig.SysConfigParams.LastPurchasePrice)
                return;
            foreach (var p in order.ProductSList)
                SQLdata.ExecuteNonQuery("update ProductS set PurchasePrice=" + p._TempPrice + " where Id=" + p.Id);
        }

        /// <summary>
        /// Adds money to the account balance kept in UniqueS.DoubleValue and rounds to
        /// DecimalPlaces: 100 plus 23.456 at two places stores 123.46. Zero returns at once; a
        /// missing row leaves nothing to update.
        /// </summary>
        private static void UpdateBalanceMoneyForPayS(long bankId, double money)
        {
            if (money == 0.0)
                return;
            var obj = SQLdata.ExecuteScalar("select DoubleValue from UniqueS where Id=" + bankId);
            if (obj != null)
                money += (double)obj;
            SQLdata.ExecuteNonQuery("update UniqueS set DoubleValue=" + Math.Round(money,
                SysConfig.SysConfigParams.DecimalPlaces) + " where Id=" + bankId);
        }

        /// <summary>
        /// Same read-add-round-write pattern for the customer balance in CorS.Money; zero returns
        /// at once.
        /// </summary>
        private static void UpdateCorSMoneyMoneyForPayS(long corSId, double money)
        {
            if (money == 0.0)
                return;
            var obj = SQLdata.ExecuteScalar("select Money from CorS where Id=" + corSId);
            if (obj != null)
                money += (double)obj;
            SQLdata.ExecuteNonQuery("update CorS set Money=" + Math.Round(money, SysConfig.SysConfigParams.DecimalPlaces)
                + "  where Id=" + corSId);
        }

        /// <summary>
        /// Creates a payment document on the cash account, with UseInvoice true whenever
        /// invoiceType is not −1. A money of 0 creates nothing. When useShenHe is false or
        /// AutoMoney is set, it is approved at once for the full amount with the current time,
        /// passing false so the customer balance is not used.
        /// </summary>
        private static void NewPayS(long corSId, double money, string relatedOrderNO,
            DateTime relatedOrderNOdate, PayS.EnumFlag flag, long invoiceType, bool advance, string note, string accountingSubjects, bool useShenHe = true)
        {
            if (money == 0.0)
                return;
            Debug.Assert(corSId != -1L);
            Debug.Assert(!string.IsNullOrEmpty(accountingSubjects));
            var payS = new PayS { Flag = flag };
            payS.CorSId = corSId;
            payS.Money = money;         
            payS.RelatedOrderNO = relatedOrderNO;
            payS.RelatedOrderDateTime = relatedOrderNOdate;
            payS.UseInvoice = invoiceType == -1 ? false : true;
            payS.Note = note;
            payS.Advance = advance;
            payS.AccountingSubjects = accountingSubjects;
            payS.BankId = DbDefine.cashBankId;
            Checked(payS.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            if (!useShenHe || SysConfig.SysConfigParams.AutoMoney)
            {
                payS.OrderDateTime = DateTime.Now;
                payS.RealMoney = money;
                Checked(payS.ShenHe(false) == DataTableS.EnumDatabaseStatus.操作成功);
            }
        }

        /// <summary>
        /// Each gift line is stamped with the POS order number and the gift user before it is
        /// inserted.
        /// </summary>
        private static void SavePosZengSong(PosOrderS order)
        {
            foreach(ProductSInZengSongS p in order.ZengSongList)
            {         
                p.RelatedOrderNO = order.OrderNO;
                p.UserSId = order.ZengSongUserSId;
                Checked(p.Insert() == DataTableS.EnumDatabaseStatus.操作成功);
            }
        }

        /// <summary>
        /// Sends the message from the logged-in user with the current time; the result of its
        /// Insert is not checked.
        /// </summary>
        private static void NewMessage(long receiver, string name)
        {
            new MessageS()
            {
                Sender = UserS.LoginUser.Id,
                OrderDateTime = DateTime.Now,
                Receiver = receiver,
                Name = name
            }.Insert();
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal: A'B becomes
        /// A''B. Null stays null.
        /// </summary>
        private static string EscapeSql(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }
        #endregion
    }
}
