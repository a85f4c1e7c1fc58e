/*
 * Handles chain-store goods requests and the deliveries that answer them, both kept in the
 * PosRequestS table and told apart by Flag. An order moves through the EnumEnable states: Insert
 * saves it unreviewed, ShenHe reviews it, ShouHuo records the branch's receipt, and ZuoFei deletes
 * it with its lines. Each of these steps hands the order to CPU. loadedEnable holds the state as
 * last read or written and is passed to every validation; GetList sets it to the stored Enable.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 连锁门店请货单与配送单（同表，以 Flag 区分）：单号 LS + yyMMdd + QH/PS + 4 位流水；
    /// 商品行存于 ProductSInOrderS（Flag 总为配送单）。配送单的 RelatedOrderNO 为所配送的请货单。
    /// </summary>
    public sealed class PosRequestS : DataTableS, IDataTable
    {
        /// <summary>
        /// Stored as its numeric value; it also picks QH or PS in the order number.
        /// </summary>
        public enum EnumFlag
        {
            请货单 = 0,
            配送单 = 1,
        }
        /// <summary>0 未审核；1 已审核（配送单作废时请货单退回 1）；2 已配送/出库（CPU 写）；门店收货后为门店入账。</summary>
        public enum EnumEnable
        {
            未审核 = 0,
            已审核 = 1,
            门店入账 = 3,
        }
        private const string tableName = "PosRequestS";
        /// <summary>
        /// Must keep the same order as Values(), which OrderStockSql binds by position.
        /// </summary>
        private const string columns = "OrderNO,RelatedOrderNO,Flag,Enable,ShopFlag,Note,UserSId";
        public string TableName { get { return tableName; } }

        public PosRequestS() { }
        public PosRequestS(EnumFlag flag) { this.flag = flag; }

        public EnumDatabaseStatus Insert()
        {
            // For a new object loadedEnable is still 未审核.
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Example: a delivery gets the prefix "LS" + yyMMdd + "PS" and a request gets "…QH";
            // GetNextOrderNO builds the number from it.
            orderNO = GetNextOrderNO(tableName, "LS" + DateTime.Now.ToString("yyMMdd") + (flag == EnumFlag.配送单 ? "PS" : "QH"));
            // A user id the caller set is kept; the logged-in user is used only when none was set.
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            this.Id = OrderStockSql.Insert(tableName, columns, Values());
            // The saved state becomes the baseline for later validation.
            loadedEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Writes every column, Enable included, but leaves loadedEnable unchanged.
            OrderStockSql.Update(tableName, Id, columns, Values());
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>置已审核；配送单由 CPU 生成总部的出库单。</summary>
        public EnumDatabaseStatus ShenHe() { return SetEnable(EnumEnable.已审核); }
        /// <summary>门店收货：置门店入账，CPU 生成门店仓库的入库单并即时审核；门店仓库盘点锁定库存时不收货。</summary>
        public EnumDatabaseStatus ShouHuo()
        {
            // The branch store is found by shopFlag. When no store matches, the lock check is
            // skipped and the receipt goes ahead.
            var shop = SQLdata.ExecuteScalar("select Id from StoreS where ShopFlag=@p0", new object[] { shopFlag });
            if (shop != null && CheckStoreS.QuantityLocked((long)shop)) return EnumDatabaseStatus.盘点状态禁止出入库;
            return SetEnable(EnumEnable.门店入账);
        }
        private EnumDatabaseStatus SetEnable(EnumEnable value)
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Both fields change together so the next validation compares against the state just
            // written.
            enable = loadedEnable = value;
            // Only the Enable column is written.
            OrderStockSql.Update(tableName, Id, "Enable", new object[] { (long)enable });
            // 门店入账 goes to CPU.ShouHuo; any other value, which here can only be 已审核, goes to
            // CPU.ShenHe.
            if (value == EnumEnable.门店入账) CPU.ShouHuo(this); else CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>CPU 把配送单的请货单退回已审核；本单连同商品行删除。</summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // Stops before any change when the stored Enable differs from the one this object was
            // loaded with.
            if (Validate.EnableIsChanged(tableName, Id, (long)loadedEnable)) return EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // CPU.ZuoFei runs while the order and its lines still exist. The lines are then
            // deleted by order number, and the row last.
            CPU.ZuoFei(this);
            SQLdata.ExecuteNonQuery("delete from ProductSInOrderS where RelatedOrderNO=@p0", new object[] { orderNO });
            Delete(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        private object[] Values()
        {
            return new object[] { orderNO, relatedOrderNO, (long)flag, (long)enable, shopFlag, Note, UserSId };
        }
        /// <param name="shopFlag">null 不限门店</param>
        public static ObservableCollection<PosRequestS> GetList(EnumFlag flag, string shopFlag, params EnumEnable[] enables)
        {
            var coll = new ObservableCollection<PosRequestS>();
            // With shopFlag null there is one parameter and no @p1. A given shopFlag adds " and
            // ShopFlag=@p1" and a second value. A null or empty enables array adds no state
            // filter. Newest orders come first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from PosRequestS", "where Flag=@p0" + (shopFlag == null ? "" : " and ShopFlag=@p1") +
                (enables == null || enables.Length == 0 ? "" : " and " + FormatArrayToIntIncludeOr("", "Enable", enables)) + " order by Id desc",
                shopFlag == null ? new object[] { (long)flag } : new object[] { (long)flag, shopFlag }))
            {
                var o = new PosRequestS((EnumFlag)(long)row["Flag"])
                {
                    Id = (long)row["Id"],
                    UserSId = (long)row["UserSId"],
                    orderNO = row["OrderNO"] as string,
                    relatedOrderNO = row["RelatedOrderNO"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    shopFlag = row["ShopFlag"] as string,
                    Note = row["Note"] as string,
                };
                // Without this baseline, the next validation would compare against 未审核.
                o.loadedEnable = o.enable;
                coll.Add(o);
            }
            return coll;
        }

        private EnumEnable loadedEnable = EnumEnable.未审核;
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private string relatedOrderNO = string.Empty;
        public string RelatedOrderNO { get { return relatedOrderNO; } set { relatedOrderNO = value; } }
        /// <summary>
        /// Readonly, so only the constructor sets it; the parameterless constructor leaves 请货单 (0).
        /// </summary>
        private readonly EnumFlag flag;
        public EnumFlag Flag { get { return flag; } }
        private EnumEnable enable = EnumEnable.未审核;
        public EnumEnable Enable { get { return enable; } }
        private string shopFlag = string.Empty;
        /// <summary>门店标识（StoreS.ShopFlag）。</summary>
        public string ShopFlag { get { return shopFlag; } set { shopFlag = value; } }
        /// <summary>门店仓库的地址。</summary>
        public string _ShopAddress { get { return SQLdata.ExecuteScalar("select Address from StoreS where ShopFlag=@p0", new object[] { shopFlag }) as string; } }
        private ObservableCollection<ProductS> productSList;
        public ObservableCollection<ProductS> ProductSList
        {
            // Loaded once per object: an unsaved order (Id -1) gets an empty list without a query,
            // and a saved one reads its lines by order number. The setter replaces the cached
            // list.
            get { return productSList ?? (productSList = Id == -1 ? new ObservableCollection<ProductS>() : ProductSInOrderS.GetProductS(orderNO, null)); }
            set { productSList = value; }
        }
    }
}
