/*
 * Keeps repair orders in RepairS and moves each one along a customer track or a supplier track. A
 * new order gets its track from the constructor and a number from Insert, and later edits go
 * through Write, which also records the saved status in oldEnable for validation. ShenHe completes
 * the order by moving it to the returned status and stamping an end date. ZuoFei removes the row
 * when CPU allows it. Detail lines are loaded lazily by order number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 返修单：客户坏件送修 → 客户坏件取回（收款），或供应商坏件送修 → 供应商坏件返回（付款）。
    /// 明细在 ProductSInRepairS，以 OrderNO 关联。
    /// </summary>
    public sealed class RepairS : DataTableS, IDataTable
    {
        /// <summary>CPU 以 Enable=1 或 3 判定已完成。</summary>
        public enum EnumEnable { 客户坏件送修 = 0, 客户坏件取回 = 1, 供应商坏件送修 = 2, 供应商坏件返回 = 3 }

        private const string tableName = "RepairS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Status last written or read, passed to validation so checks use the saved state.
        /// </summary>
        private long oldEnable = 0;

        /// <summary>
        /// Default construction makes a customer repair.
        /// </summary>
        public RepairS() : this(true) { }
        /// <summary>
        /// isCustomer 为 true 是客户坏件，否则是供应商坏件。
        /// </summary>
        public RepairS(bool isCustomer)
        {
            enable = isCustomer ? EnumEnable.客户坏件送修 : EnumEnable.供应商坏件送修;
            // Starts equal to the initial status, since nothing is stored yet.
            oldEnable = (long)enable;
        }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // KH for a customer repair in 送修, GY for every other status.
            orderNO = GetNextOrderNO(tableName, "FX" + DateTime.Now.ToString("yyMMdd") + (enable == EnumEnable.客户坏件送修 ? "KH" : "GY"));
            SQLdata.ExecuteNonQuery("insert into RepairS(OrderNO,Enable,CorSId,StartDateTime,EndDateTime,Money,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                new object[] { orderNO, (long)enable, corSId, SqlParts.Date(startDateTime), SqlParts.Date(endDateTime), money, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Write rewrites every column including Enable and refreshes oldEnable before CPU
            // runs.
            Write();
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 完成：客户坏件取回或供应商坏件返回，有费用时生成收付款单。
        /// </summary>
        public EnumDatabaseStatus ShenHe()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // A customer repair in 送修 moves to 取回, and a supplier repair in 送修 moves to 返回.
            enable = enable == EnumEnable.客户坏件送修 ? EnumEnable.客户坏件取回 : EnumEnable.供应商坏件返回;
            // An end date already set by the caller is kept; otherwise the completion time is now.
            if (endDateTime == null) endDateTime = DateTime.Now;
            // Saving first means the row already shows the completed status when CPU.ShenHe runs.
            Write();
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 未完成的单据连同明细删除。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // CPU decides whether deletion is allowed; when it refuses, the row stays and the
            // caller gets 数据已入账_禁止操作.
            if (!CPU.Delete(this)) return EnumDatabaseStatus.数据已入账_禁止操作;
            Delete(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        private void Write()
        {
            SQLdata.ExecuteNonQuery("update RepairS set Enable=@p0,CorSId=@p1,StartDateTime=@p2,EndDateTime=@p3,Money=@p4,Note=@p5 where Id=@p6",
                new object[] { (long)enable, corSId, SqlParts.Date(startDateTime), SqlParts.Date(endDateTime), money, Note, Id });
            // Keeps oldEnable equal to the status now stored.
            oldEnable = (long)enable;
        }
        /// <summary>
        /// 送修日期在 start~end（null 不限）、给定状态的返修单。
        /// </summary>
        public static ObservableCollection<RepairS> GetList(DateTime? start, DateTime? end, EnumEnable[] enables)
        {
            // The date range is matched against StartDateTime, and the status condition is added
            // to the same builder, whose text and values are passed to the query together.
            var where = new SqlWhere().Dates("StartDateTime", start, end).Add(FormatArrayToIntIncludeOr(tableName, "Enable", enables));
            var coll = new ObservableCollection<RepairS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from RepairS", where.Text + " order by Id desc", where.Values))
            {
                var r = new RepairS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    corSId = (long)row["CorSId"],
                    startDateTime = SqlParts.ToDate(row["StartDateTime"]) ?? DateTime.MinValue,
                    endDateTime = SqlParts.ToDate(row["EndDateTime"]),
                    money = (double)row["Money"],
                    Note = row["Note"] as string,
                };
                // The loaded status is the saved one.
                r.oldEnable = (long)r.enable;
                coll.Add(r);
            }
            return coll;
        }

        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private EnumEnable enable;
        public EnumEnable Enable { get { return enable; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        /// <summary>
        /// Defaults to when the object was created.
        /// </summary>
        private DateTime startDateTime = DateTime.Now;
        public DateTime StartDateTime { get { return startDateTime; } set { startDateTime = value; } }
        private DateTime? endDateTime = null;
        public DateTime? EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private List<ProductSInRepairS> productInRepairSList;
        public List<ProductSInRepairS> ProductInRepairSList
        {
            get
            {
                // An unsaved order (Id -1) gets an empty list; a saved one loads by order number
                // once, and later reads reuse that list until the setter replaces it.
                if (productInRepairSList == null)
                    productInRepairSList = Id == -1 ? new List<ProductSInRepairS>() : ProductSInRepairS.GetList(orderNO);
                return productInRepairSList;
            }
            set { productInRepairSList = value; }
        }
    }
}
