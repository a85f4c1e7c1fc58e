/*
 * Keeps project records in the ProjectS table and moves them through their status values. Insert
 * and Update validate against the current status, write the columns with dates as yyyyMMddHHmmss
 * text (null for an unset start or end date), and hand the object to CPU. Update leaves Enable as
 * it is, so status changes only through UpdateTo, which also triggers CPU's billing or voiding
 * step. The goods list is loaded lazily from ProductSInProjectS and is deleted together with the
 * project.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 项目：正常开启 → 实施（已完工）→ 完工（已验收）→ 验收（已结项，生成收款单）；或作废。
    /// </summary>
    public sealed class ProjectS : DataTableS, IDataTable
    {
        private const string tableName = "ProjectS";
        /// <summary>
        /// Every date column is written as this 14-digit text and parsed back with the same
        /// pattern, so changing it would make rows already stored unreadable.
        /// </summary>
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        public enum EnumEnable { 正常开启 = 0, 已完工 = 1, 已验收 = 2, 已结项 = 3, 已作废 = 4 }

        public EnumDatabaseStatus Insert()
        {
            // Stops before any write when validation fails and hands its status code back to the
            // caller.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("insert into ProjectS(Name,OrderNO,Url,CorSId,Money,OrderDateTime,StartDateTime,EndDateTime,Enable) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)",
                new object[] { name, orderNO, url, corSId, money, orderDateTime.ToString(dateFormat), DateText(startDateTime), DateText(endDateTime), (long)enable });
            // The key is taken before CPU.Insert, so CPU receives an object that already carries
            // its saved Id.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The goods lines are read before CPU deletes them, so they are inserted again.
            var lines = ProductSList;
            // Enable is not part of this statement; status moves only through UpdateTo.
            SQLdata.ExecuteNonQuery("update ProjectS set Name=@p0,OrderNO=@p1,Url=@p2,CorSId=@p3,Money=@p4,OrderDateTime=@p5,StartDateTime=@p6,EndDateTime=@p7 where Id=@p8",
                new object[] { name, orderNO, url, corSId, money, orderDateTime.ToString(dateFormat), DateText(startDateTime), DateText(endDateTime), this.Id });
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 转到下一状态并写入开始、结束日期；已结项时生成收款单，已作废时作废其任务与反馈。
        /// </summary>
        public EnumDatabaseStatus UpdateTo(EnumEnable newEnable)
        {
            // Validation uses the status held before the move, not newEnable.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Start and end dates are written together with the new status, so a caller sets them
            // on the object before calling.
            SQLdata.ExecuteNonQuery("update ProjectS set Enable=@p0,StartDateTime=@p1,EndDateTime=@p2 where Id=@p3",
                new object[] { (long)newEnable, DateText(startDateTime), DateText(endDateTime), this.Id });
            // The field changes only after the row is written, and before CPU runs in the switch
            // below.
            enable = newEnable;
            // Only 已结项 and 已作废 trigger extra work; moving to 已完工 or 已验收 just stores the status and
            // dates.
            switch (newEnable)
            {
                case EnumEnable.已结项: CPU.RuZhang(this); break;
                case EnumEnable.已作废: CPU.ZuoFei(this); break;
            }
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            return UpdateTo(EnumEnable.已作废);
        }
        /// <summary>
        /// 删除项目及其商品清单。
        /// </summary>
        public void Delete()
        {
            // Goods lines are removed first, so no ProductSInProjectS row is left pointing at a
            // removed project.
            SQLdata.ExecuteNonQuery("delete from ProductSInProjectS where ProjectSId=@p0", new object[] { this.Id });
            Delete(tableName);
        }
        public static ObservableCollection<ProjectS> GetList(params EnumEnable[] enables)
        {
            // When no condition text comes back, the query below has no where clause and returns
            // every project, newest Id first.
            string where = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            var coll = new ObservableCollection<ProjectS>();
            // OrderDateTime must parse with the stored pattern, while empty or missing start and
            // end dates become null through ToDate.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from ProjectS", (where.Length == 0 ? "" : " where " + where) + " order by ProjectS.Id desc"))
                coll.Add(new ProjectS()
                {
                    Id = (long)row["Id"],
                    name = row["Name"] as string,
                    orderNO = row["OrderNO"] as string,
                    url = row["Url"] as string,
                    corSId = (long)row["CorSId"],
                    money = (double)row["Money"],
                    orderDateTime = DateTime.ParseExact((string)row["OrderDateTime"], dateFormat, null),
                    startDateTime = ToDate(row["StartDateTime"]),
                    endDateTime = ToDate(row["EndDateTime"]),
                    enable = (EnumEnable)(long)row["Enable"],
                });
            return coll;
        }
        private static string DateText(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString(dateFormat) : null;
        }
        private static DateTime? ToDate(object value)
        {
            // DBNull or any non-text value fails the as-cast and counts as no date, the same as an
            // empty string.
            string text = value as string;
            return string.IsNullOrEmpty(text) ? (DateTime?)null : DateTime.ParseExact(text, dateFormat, null);
        }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } set { orderNO = value; } }
        private string url = string.Empty;
        /// <summary>项目网址，列表中单击打开</summary>
        public string Url { get { return url; } set { url = value; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private double money = 0;
        /// <summary>项目总价，结项时生成同额收款单</summary>
        public double Money { get { return money; } set { money = value; } }
        /// <summary>
        /// Defaults to the moment the object is created.
        /// </summary>
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private DateTime? startDateTime = null;
        public DateTime? StartDateTime { get { return startDateTime; } set { startDateTime = value; } }
        private DateTime? endDateTime = null;
        public DateTime? EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        private EnumEnable enable = EnumEnable.正常开启;
        /// <summary>
        /// Read-only; it is set when a row is loaded and changed by UpdateTo.
        /// </summary>
        public EnumEnable Enable { get { return enable; } }
        private ObservableCollection<ProductSInProjectS> productSList = null;
        /// <summary>商品清单，已保存的项目首次读取时从数据库取</summary>
        public ObservableCollection<ProductSInProjectS> ProductSList
        {
            get
            {
                // Built only once, so later reads return the same collection, and edits made to it
                // stay on this object.
                if (productSList == null)
                    productSList = this.Id == -1 ? new ObservableCollection<ProductSInProjectS>() : ProductSInProjectS.GetList(this.Id);
                return productSList;
            }
        }
    }
}
