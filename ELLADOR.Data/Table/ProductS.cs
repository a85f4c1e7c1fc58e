/*
 * Stores products, and the same class also serves as an order line, with the _Temp fields holding
 * quantity, price and serial number. Writes go through Insert, Update and ZuoFei, which share one
 * column list with Values(), and each write hands the product to CPU. Every read builds its select
 * with Header, which joins unit, brand and place names and adds stock quantity and cost, either
 * for one store or over all stores; rows then become objects through RowToClass. ZuoFei sets
 * Enable to 1 and most lists keep only Enable=0, so voided products drop out of them. A
 * bill-of-materials product loads its components lazily.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 商品，也作单据的商品行（以 _Temp 开头的字段）。IsWuLiao 的商品由 _WuLiaoQingDan 中的商品组成（物料清单）。
    /// </summary>
    public sealed class ProductS : DataTableS, IDataTable, IDataImport
    {
        private const string tableName = "ProductS";
        public string TableName { get { return tableName; } }

        /// <summary>
        /// 商品种类：0 可采购也可销售；1 只销售；2 只采购；3 免库存（不计库存，只销售）。
        /// Del 为已删除的单据行，不存入数据库。
        /// </summary>
        public enum EnumFlag { Del = -1, 可销售 = 1, 可采购 = 2, 免库存 = 3 }

        #region 写入
        public EnumDatabaseStatus Insert()
        {
            var s = Validate.VerificationRequiredFields(this);
            // On a failed validation nothing is written and CPU is not called.
            if (s != EnumDatabaseStatus.操作成功) return s;
            // Example: 16 column names produce @p0 to @p15, bound in the order Values() returns.
            SQLdata.ExecuteNonQuery("insert into ProductS(" + string.Join(",", columns) + ") values(" +
                string.Join(",", columns.Select((f, i) => "@p" + i)) + ")", Values());
            this.Id = SQLdata.GetLastInsertId(tableName);
            // CPU.Insert runs only after Id holds the new key.
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var s = Validate.VerificationRequiredFields(this);
            if (s != EnumDatabaseStatus.操作成功) return s;
            var values = Values().ToList();
            // Id is appended last, so with 16 columns its parameter is @p16, one past the last
            // column.
            values.Add(Id);
            SQLdata.ExecuteNonQuery("update ProductS set " + string.Join(",", columns.Select((f, i) => f + "=@p" + i)) +
                " where Id=@p" + columns.Length, values.ToArray());
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Only Enable changes; the row and any references to it stay.
            SQLdata.ExecuteNonQuery("update ProductS set Enable=1 where Id=@p0", new object[] { Id });
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 设置 POS 禁售标记；空文本即移出禁售列表。
        /// </summary>
        public EnumDatabaseStatus UpdatePosCanNotUseList(string text)
        {
            // Null becomes empty text, which is the value GetListForPos requires for a product to
            // be sellable.
            posCanNotUse = text ?? string.Empty;
            SQLdata.ExecuteNonQuery("update ProductS set PosCanNotUse=@p0 where Id=@p1", new object[] { posCanNotUse, Id });
            CPU.ReloadTableListNow(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 已有出入库或单据明细引用本商品。
        /// </summary>
        public bool IsUsed()
        {
            // A hit in either ProductSIO or ProductSInOrderS makes this true.
            return SQLdata.ExecuteScalar("select Id from ProductSIO where ProductSId=@p0", new object[] { Id }) != null
                || SQLdata.ExecuteScalar("select Id from ProductSInOrderS where ProductSId=@p0", new object[] { Id }) != null;
        }
        /// <summary>
        /// 单据行的单价：有效会员且设了会员价时取会员价，否则取销售价。member 可为 null。
        /// </summary>
        public void InitPrice(CorS member)
        {
            // Example: a member whose VipDateEnd was before today, or a product with VipPrice 0,
            // gets SalesPrice. A null member gets SalesPrice as well.
            _TempPrice = member != null && member.VipUsed && member.VipDateEnd >= DateTime.Now.Date && vipPrice > 0 ? vipPrice : salesPrice;
        }

        /// <summary>
        /// PosCanNotUse and Enable are not listed, so Insert and Update never touch them. Only
        /// UpdatePosCanNotUseList and ZuoFei write them.
        /// </summary>
        private static readonly string[] columns = {
            "Code", "Barcode", "Name", "Standard", "Model", "GroupSId", "UnitId", "BrandId", "PlaceId", "Flag", "IsWuLiao", "IsScore",
            "PurchasePrice", "SalesPrice", "VipPrice", "Note" };
        private object[] Values()
        {
            return new object[] { code, barcode, name, standard, model, groupSId, unitId, brandId, placeId, (long)flag, isWuLiao ? 1L : 0L, isScore ? 1L : 0L,
                purchasePrice, salesPrice, vipPrice, Note };
        }
        #endregion

        #region 查询
        /// <summary>
        /// 给出仓库时数量与成本价取该仓库的；不给仓库时数量为各仓库之和，成本价为加权平均。
        /// </summary>
        private static string Header(string storeSIdParam, bool onlyInStoreS = false)
        {
            var header = "ProductS.*,u.Name as _UnitName,b.Name as _BrandName,pl.Name as _PlaceName,";
            // Example with no store: store A holds 2 at 10 and store B holds 3 at 20, giving
            // _Quantity 5 and _AveragePrice (20+60)/5 = 16.
            header += storeSIdParam == null
                ? "(select sum(Quantity) from ProductSInStoreS where ProductSId=ProductS.Id) as _Quantity," +
                  "(select sum(Quantity*AveragePrice)/nullif(sum(Quantity),0) from ProductSInStoreS where ProductSId=ProductS.Id) as _AveragePrice"
                : "s.Quantity as _Quantity,s.AveragePrice as _AveragePrice";
            header += " from ProductS left join UniqueS u on u.Id=ProductS.UnitId left join UniqueS b on b.Id=ProductS.BrandId left join UniqueS pl on pl.Id=ProductS.PlaceId ";
            // storeSIdParam is pasted into the join as text. Callers pass "@p0", so the store id
            // is always the first parameter.
            if (storeSIdParam != null)
                header += (onlyInStoreS ? "inner" : "left") + " join ProductSInStoreS s on s.ProductSId=ProductS.Id and s.StoreSId=" + storeSIdParam + " ";
            return header;
        }
        private const string searchText = "(ProductS.Code like @p1 or ProductS.Barcode like @p1 or ProductS.Name like @p1)";
        /// <summary>
        /// 主界面中的种类取值。
        /// </summary>
        private static int[] Flags(EnumFlag flag)
        {
            switch (flag)
            {
                case EnumFlag.可采购: return new[] { 0, 2 };
                // Example: 可采购 maps to {0, 2}.
                case EnumFlag.可销售: return new[] { 0, 1, 3, 4 };
                // Any other flag maps only to its own value, e.g. 免库存 gives {3}.
                default: return new[] { (int)flag };
            }
        }

        /// <summary>
        /// 正常的商品（主界面列表，没有查找文本时分页读取）；isWuLiao 为是否取物料清单。
        /// </summary>
        public static ObservableCollection<ProductS> GetList(string search, int[] flags, long? groupSId, bool isWuLiao)
        {
            // Starts from products not voided, and returns either only bill-of-materials products
            // or only ordinary ones.
            var where = "ProductS.Enable=0 and " + (isWuLiao ? "ProductS.IsWuLiao=1" : "ProductS.IsWuLiao=0");
            var f = FormatArrayToIntIncludeOr(tableName, "Flag", flags);
            // An empty condition, for example when no flags are given, adds no filter.
            if (f.Length > 0) where += " and " + f;
            // A single group id is wrapped in an array to reuse the OR builder.
            if (groupSId != null) where += " and " + FormatArrayToIntIncludeOr(tableName, "GroupSId", new long[] { groupSId.Value });
            return Query(where, search);
        }
        /// <summary>
        /// 正常的物料清单：sale 为 true 取可销售的，false 取可采购的，null 取全部。
        /// </summary>
        public static ObservableCollection<ProductS> GetWuLiaoList(string search, bool? sale)
        {
            // A null sale passes null flags, so the flag filter is left out.
            return GetList(search, sale == null ? null : Flags(sale.Value ? EnumFlag.可销售 : EnumFlag.可采购), null, true);
        }
        public static ObservableCollection<ProductS> GetListWherePosCanNotUsed()
        {
            // Any non-empty PosCanNotUse counts as barred.
            return ToList(SQLdata.GetDataRows(tableName, Header(null), "where ProductS.Enable=0 and ProductS.PosCanNotUse<>'' order by ProductS.Id", new object[0]));
        }
        /// <summary>
        /// POS 可销售的商品（种类 0、1，未禁售），按编号或条码精确查找、按名称模糊查找；没有文本时取全部。
        /// </summary>
        public static ObservableCollection<ProductS> GetListForPos(long storeSId, string text)
        {
            var where = "where ProductS.Enable=0 and (ProductS.Flag=0 or ProductS.Flag=1) and ProductS.PosCanNotUse=''";
            // Code and barcode must match exactly (@p1); only the name is matched with a pattern
            // (@p2).
            if (!string.IsNullOrEmpty(text)) where += " and (ProductS.Code=@p1 or ProductS.Barcode=@p1 or ProductS.Name like @p2)";
            // The store join is a left join, so a product with no stock record in that store is
            // still listed.
            return ToList(SQLdata.GetDataRows("select " + Header("@p0") + where + " order by ProductS.Id", new object[] { storeSId, text, "%" + text + "%" }));
        }
        /// <summary>
        /// 该仓库出库数量最多的 count 个 POS 可销售商品，销量高的在前。
        /// </summary>
        public static ObservableCollection<ProductS> GetListForPos(long storeSId, int count)
        {
            var ids = new List<long>();
            // Outflows are stored as negative quantities, so ascending sums put the largest
            // outflow first. Example: A at -10 and B at -3 gives A, then B.
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSId from ProductSIO where StoreSId=@p0 and Quantity<0 group by ProductSId order by sum(Quantity)", new object[] { storeSId }))
                ids.Add((long)row[0]);
            var all = GetListForPos(storeSId, null);
            // Products no longer sellable at the POS drop out before the top count is taken.
            return new ObservableCollection<ProductS>(all.Where(p => ids.Contains(p.Id)).OrderBy(p => ids.IndexOf(p.Id)).Take(count));
        }
        /// <summary>
        /// 指定 Id 的商品，按 ids 的次序；ids 为 null 时为 null。
        /// </summary>
        public static ObservableCollection<ProductS> GetListInStoreSById(long? storeSId, long[] ids)
        {
            if (ids == null) return null;
            // An empty id array becomes "1=0" and returns no rows. @p0 gets -1 when no store is
            // given, so the parameter list keeps its shape.
            var list = ToList(SQLdata.GetDataRows("select " + Header(storeSId == null ? null : "@p0") + "where " +
                (ids.Length == 0 ? "1=0" : FormatArrayToIntIncludeOr(tableName, "Id", ids)), new object[] { storeSId ?? -1L }));
            // Puts the rows back in the caller's id order; ids with no product are simply absent.
            return new ObservableCollection<ProductS>(list.OrderBy(p => Array.IndexOf(ids, p.Id)));
        }
        /// <summary>
        /// 给出仓库时为该仓库有库存记录的正常商品，否则为全部正常商品；按编号、条码或名称查找。
        /// </summary>
        public static ObservableCollection<ProductS> GetListInStoreSBySearch(long? storeSId, string text)
        {
            var where = "where ProductS.Enable=0";
            if (!string.IsNullOrEmpty(text)) where += " and " + searchText;
            // Passing true makes the store join an inner join, so only products with a stock
            // record in that store are returned.
            return ToList(SQLdata.GetDataRows("select " + Header(storeSId == null ? null : "@p0", true) + where + " order by ProductS.Id",
                new object[] { storeSId ?? -1L, "%" + text + "%" }));
        }
        /// <summary>
        /// 某种类的商品（可采购含种类 0 与 2，可销售含 0、1、3、4）；onlyEnabled 为是否只取正常的商品。
        /// </summary>
        public static ObservableCollection<ProductS> GetListBySearch(EnumFlag flag, long? storeSId, string text, bool onlyEnabled)
        {
            var where = "where " + FormatArrayToIntIncludeOr(tableName, "Flag", Flags(flag));
            // With onlyEnabled false, voided products are included.
            if (onlyEnabled) where += " and ProductS.Enable=0";
            if (!string.IsNullOrEmpty(text)) where += " and " + searchText;
            return ToList(SQLdata.GetDataRows("select " + Header(storeSId == null ? null : "@p0") + where + " order by ProductS.Id",
                new object[] { storeSId ?? -1L, "%" + text + "%" }));
        }
        public static ProductS GetObject(long? storeSId, long id)
        {
            var rows = SQLdata.GetDataRows("select " + Header(storeSId == null ? null : "@p0") + "where ProductS.Id=@p1", new object[] { storeSId ?? -1L, id });
            // There is no Enable filter here, so a voided product is still found by Id.
            return rows.Count == 0 ? null : RowToClass(rows[0]);
        }
        /// <summary>
        /// 编号或条码相符的正常商品。
        /// </summary>
        public static ProductS GetObject(long? storeSId, string codeOrBarcode)
        {
            // When several products share a code or barcode, the one with the lowest Id is
            // returned.
            var rows = SQLdata.GetDataRows("select " + Header(storeSId == null ? null : "@p0") + "where ProductS.Enable=0 and (ProductS.Code=@p1 or ProductS.Barcode=@p1) order by ProductS.Id",
                new object[] { storeSId ?? -1L, codeOrBarcode });
            return rows.Count == 0 ? null : RowToClass(rows[0]);
        }
        /// <summary>
        /// 把各商品的 _Quantity 与 _AveragePrice 换成该仓库的（没有库存记录时为 0）。
        /// </summary>
        public static void InitQuantity(ObservableCollection<ProductS> productSList, long storeSId)
        {
            foreach (var p in productSList)
            {
                // One query per product. When the store has no row, both values become 0.
                var row = SQLdata.GetDataRow("select Quantity,AveragePrice from ProductSInStoreS where ProductSId=@p0 and StoreSId=@p1", new object[] { p.Id, storeSId });
                p._Quantity = row == null ? 0 : RowValue.Double(row, "Quantity");
                p._AveragePrice = row == null ? 0 : RowValue.Double(row, "AveragePrice");
            }
        }
        /// <summary>
        /// 没有查找文本时分页读取，否则一次读取。
        /// </summary>
        private static ObservableCollection<ProductS> Query(string where, string search)
        {
            if (string.IsNullOrEmpty(search))
                return ToList(SQLdata.GetDataRows(tableName, Header(null), "where " + where + " order by ProductS.Id"));
            return ToList(SQLdata.GetDataRows("select " + Header(null) + "where " + where + " and " + searchText + " order by ProductS.Id",
                new object[] { null, "%" + search + "%" }));
        }
        private static ObservableCollection<ProductS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<ProductS>();
            foreach (DataRow row in rows)
                coll.Add(RowToClass(row));
            return coll;
        }
        private static ProductS RowToClass(DataRow row)
        {
            // Needs the column set Header produces; the Id columns must be stored as long for the
            // unboxing casts.
            return new ProductS()
            {
                Id = (long)row["Id"],
                code = row["Code"] as string,
                barcode = row["Barcode"] as string,
                name = row["Name"] as string,
                standard = row["Standard"] as string,
                model = row["Model"] as string,
                groupSId = (long)row["GroupSId"],
                unitId = (long)row["UnitId"],
                brandId = (long)row["BrandId"],
                placeId = (long)row["PlaceId"],
                flag = (EnumFlag)(long)row["Flag"],
                isWuLiao = RowValue.Bool(row, "IsWuLiao"),
                isScore = RowValue.Bool(row, "IsScore"),
                purchasePrice = RowValue.Double(row, "PurchasePrice"),
                salesPrice = RowValue.Double(row, "SalesPrice"),
                vipPrice = RowValue.Double(row, "VipPrice"),
                posCanNotUse = row["PosCanNotUse"] as string,
                Note = row["Note"] as string,
                unitName = row["_UnitName"] as string,
                brandName = row["_BrandName"] as string,
                placeName = row["_PlaceName"] as string,
                quantity = RowValue.Double(row, "_Quantity"),
                averagePrice = RowValue.Double(row, "_AveragePrice"),
            };
        }
        #endregion

        private string code = string.Empty;
        public string Code { get { return code; } set { code = value; NotifyPropertyChanged("Code"); } }
        private string barcode = string.Empty;
        public string Barcode { get { return barcode; } set { barcode = value; NotifyPropertyChanged("Barcode"); } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private string standard = string.Empty;
        public string Standard { get { return standard; } set { standard = value; } }
        private string model = string.Empty;
        public string Model { get { return model; } set { model = value; } }
        private long groupSId = -1;
        public long GroupSId { get { return groupSId; } set { groupSId = value; } }
        /// <summary>计量单位、品牌、产地（UniqueS）</summary>
        private long unitId = -1;
        public long UnitId { get { return unitId; } set { unitId = value; } }
        private long brandId = -1;
        public long BrandId { get { return brandId; } set { brandId = value; } }
        private long placeId = -1;
        public long PlaceId { get { return placeId; } set { placeId = value; } }
        private EnumFlag flag = 0;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private bool isWuLiao = false;
        public bool IsWuLiao { get { return isWuLiao; } set { isWuLiao = value; } }
        /// <summary>销售时计入会员积分</summary>
        private bool isScore = false;
        public bool IsScore { get { return isScore; } set { isScore = value; } }
        private double purchasePrice = 0;
        public double PurchasePrice { get { return purchasePrice; } set { purchasePrice = value; } }
        private double salesPrice = 0;
        public double SalesPrice { get { return salesPrice; } set { salesPrice = value; } }
        private double vipPrice = 0;
        public double VipPrice { get { return vipPrice; } set { vipPrice = value; } }
        private string posCanNotUse = string.Empty;
        private ObservableCollection<ProductS> wuLiaoQingDan;
        /// <summary>
        /// 物料清单的组成商品：_TempQuantity 为数量，_TempPrice 为成本占比。已存的清单首次读取时载入（CPU 由后往前写入，故按 Id 倒序读回原来的次序）。
        /// </summary>
        public ObservableCollection<ProductS> _WuLiaoQingDan
        {
            get
            {
                // Loads only for a saved bill-of-materials product with no cached list. Otherwise
                // it returns whatever is cached, which is null for an ordinary product that was
                // never assigned one.
                if (wuLiaoQingDan == null && isWuLiao && Id != -1)
                {
                    wuLiaoQingDan = new ObservableCollection<ProductS>();
                    foreach (DataRow row in SQLdata.GetDataRows("select ProductSId,Quantity,Percent from ProductSInWuLiaoS where WuLiaoId=@p0 order by Id desc", new object[] { Id }))
                    {
                        // Each component is a separate ProductS whose stock figures are summed
                        // over all stores.
                        var p = GetObject(null, (long)row["ProductSId"]);
                        // A component whose product can no longer be read is skipped.
                        if (p == null) continue;
                        p._TempQuantity = (double)row["Quantity"];
                        p._TempPrice = (double)row["Percent"];
                        wuLiaoQingDan.Add(p);
                    }
                }
                return wuLiaoQingDan;
            }
            // Assigning replaces the cache. Setting null lets a saved bill of materials load again
            // on the next read.
            set { wuLiaoQingDan = value; }
        }
        #region 自定义查询字段
        private string unitName;
        public string _UnitName { get { return unitName; } }
        private string brandName;
        public string _BrandName { get { return brandName; } }
        private string placeName;
        public string _PlaceName { get { return placeName; } }
        private double quantity = 0;
        /// <summary>库存数量</summary>
        public double _Quantity { get { return quantity; } set { quantity = value; NotifyPropertyChanged("_Quantity"); } }
        private double averagePrice = 0;
        /// <summary>库存成本价</summary>
        public double _AveragePrice { get { return averagePrice; } set { averagePrice = value; NotifyPropertyChanged("_AveragePrice"); } }
        #endregion
        #region 单据行字段
        private double tempQuantity = 0;
        /// <summary>
        /// Also raises _TempSum so that bound line totals refresh.
        /// </summary>
        public double _TempQuantity { get { return tempQuantity; } set { tempQuantity = value; NotifyPropertyChanged("_TempQuantity"); NotifyPropertyChanged("_TempSum"); } }
        private double tempPrice = 0;
        public double _TempPrice { get { return tempPrice; } set { tempPrice = value; NotifyPropertyChanged("_TempPrice"); NotifyPropertyChanged("_TempSum"); } }
        /// <summary>行金额：数量 × 单价</summary>
        public double _TempSum { get { return tempQuantity * tempPrice; } }
        private string serialNumber = string.Empty;
        public string _SerialNumber { get { return serialNumber; } set { serialNumber = value; } }
        private object tag;
        /// <summary>为 null 时，会员变化会重新定价</summary>
        public object _Tag { get { return tag; } set { tag = value; } }
        #endregion
    }
}
