/*
 * Maps rows of the ItDbS table to objects that each hold one IT asset, kind set by Flag (物理设备, 软件
 * or 显示器). Insert and Update first check required fields through Validate and stop with its status
 * on anything other than 操作成功. They then send the 25 values built by Values() as @p0 to @p24, and
 * Update adds Id as @p25. ZuoFei rewrites only the Enable column. GetList reads rows back, parsing
 * PurchaseDate with the same format Values writes. oldEnable is refreshed after every load or
 * save.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 信息机房资产：物理设备与软件。
    /// </summary>
    public sealed class ItDbS : DataTableS, IDataTable
    {
        private const string tableName = "ItDbS";
        /// <summary>
        /// PurchaseDate is stored as 14 digits (year, month, day, hour, minute, second), so
        /// fractions of a second are dropped on save.
        /// </summary>
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        public enum EnumFlag { 物理设备 = 0, 软件 = 1, 显示器 = 2 }
        public enum EnumEnable { None = 0, 启用 = 1, 自用 = 2, 删除 = 3 }

        public EnumDatabaseStatus Insert()
        {
            // Insert hands Validate the current enable, while Update and ZuoFei hand it oldEnable.
            // If the check fails, no SQL runs and the object is left unchanged.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Each @pN takes Values()[N], so the column list here and the order in Values() must
            // change together.
            SQLdata.ExecuteNonQuery("insert into ItDbS(Flag,Enable,GroupSId,BrandId,OperatorId,Name,Code,Model,Standard,RelatedSoftware,IpV4,IpV6,Mac,Dns,Netmask,Sign,PurchaseOrderNO,License,UploadFile,AdminPort,Quantity,PurchasePrice,PurchaseDate,[File],Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22,@p23,@p24)",
                Values());
            // Replaces the unsaved Id with the new row's key. The windows then call Update on the
            // next save instead of Insert.
            this.Id = SQLdata.GetLastInsertId(tableName);
            // Records the saved status as the baseline that later Update or ZuoFei calls pass to
            // Validate.
            oldEnable = enable;
            // CPU.Insert runs only after the row and its Id exist.
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Makes 26 slots: the 25 column values from Values() plus Id in slot 25, which fills
            // the where clause.
            var values = new object[26];
            Values().CopyTo(values, 0);
            values[25] = this.Id;
            SQLdata.ExecuteNonQuery("update ItDbS set Flag=@p0,Enable=@p1,GroupSId=@p2,BrandId=@p3,OperatorId=@p4,Name=@p5,Code=@p6,Model=@p7,Standard=@p8,RelatedSoftware=@p9,IpV4=@p10,IpV6=@p11,Mac=@p12,Dns=@p13,Netmask=@p14,Sign=@p15,PurchaseOrderNO=@p16,License=@p17,UploadFile=@p18,AdminPort=@p19,Quantity=@p20,PurchasePrice=@p21,PurchaseDate=@p22,[File]=@p23,Note=@p24 where Id=@p25",
                values);
            // Moves the baseline to the status just written.
            oldEnable = enable;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            var status = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Only Enable changes here, so other unsaved edits on this object are not written by
            // ZuoFei.
            SQLdata.ExecuteNonQuery("update ItDbS set Enable=@p0 where Id=@p1", new object[] { (long)EnumEnable.删除, this.Id });
            // Sets both fields so the object matches the row. A later Update would otherwise write
            // back the old status.
            oldEnable = enable = EnumEnable.删除;
            return EnumDatabaseStatus.操作成功;
        }
        private object[] Values()
        {
            // Enums go out as long, matching the (long) casts in GetList. A missing PurchaseDate
            // is sent as null rather than a formatted string.
            return new object[] { (long)flag, (long)enable, groupSId, brandId, operatorId, name, code, model, standard, relatedSoftware, ipV4, ipV6, mac, dns, netmask, sign,
                purchaseOrderNO, license, uploadFile, adminPort, quantity, purchasePrice, purchaseDate.HasValue ? purchaseDate.Value.ToString(dateFormat) : null, file, Note };
        }
        /// <summary>
        /// 某类资产中状态为给定之一的，按编号排列。
        /// </summary>
        public static ObservableCollection<ItDbS> GetList(EnumFlag flag, params EnumEnable[] enables)
        {
            // The asset kind is always filtered, whatever statuses are passed.
            string where = " where ItDbS.Flag=@p0";
            // When this returns an empty string, for instance with no enables given, every status
            // of that kind is listed.
            string enableWhere = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            if (enableWhere.Length > 0) where += " and " + enableWhere;
            var coll = new ObservableCollection<ItDbS>();
            // Rows are sorted by Code as stored, so the order follows the text values rather than
            // any numeric reading of them.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from ItDbS", where + " order by ItDbS.Code", new object[] { (long)flag }))
            {
                // as string gives null for a DB null, and IsNullOrEmpty then maps both null and ""
                // to a null date.
                string date = row["PurchaseDate"] as string;
                var item = new ItDbS()
                {
                    Id = (long)row["Id"],
                    flag = (EnumFlag)(long)row["Flag"],
                    enable = (EnumEnable)(long)row["Enable"],
                    groupSId = (long)row["GroupSId"],
                    brandId = (long)row["BrandId"],
                    operatorId = (long)row["OperatorId"],
                    name = row["Name"] as string,
                    code = row["Code"] as string,
                    model = row["Model"] as string,
                    standard = row["Standard"] as string,
                    relatedSoftware = row["RelatedSoftware"] as string,
                    ipV4 = row["IpV4"] as string,
                    ipV6 = row["IpV6"] as string,
                    mac = row["Mac"] as string,
                    dns = row["Dns"] as string,
                    netmask = row["Netmask"] as string,
                    sign = row["Sign"] as string,
                    purchaseOrderNO = row["PurchaseOrderNO"] as string,
                    license = row["License"] as string,
                    uploadFile = row["UploadFile"] as string,
                    adminPort = (long)row["AdminPort"],
                    quantity = (double)row["Quantity"],
                    purchasePrice = (double)row["PurchasePrice"],
                    purchaseDate = string.IsNullOrEmpty(date) ? (DateTime?)null : DateTime.ParseExact(date, dateFormat, null),
                    file = row["File"] as byte[],
                    Note = row["Note"] as string,
                };
                // Sets the baseline to the loaded status so that Update and ZuoFei pass Validate
                // the state that was read.
                item.oldEnable = item.enable;
                coll.Add(item);
            }
            return coll;
        }
        /// <summary>
        /// New objects default to physical device; the windows set Flag when they create a record.
        /// </summary>
        private EnumFlag flag = EnumFlag.物理设备;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.None;
        /// <summary>状态，可在窗口中选择</summary>
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        /// <summary>读入或保存时的状态，供 Validate 判断记录是否已被他人修改</summary>
        private EnumEnable oldEnable = EnumEnable.None;
        /// <summary>
        /// -1 marks an id that has not been chosen yet; the same applies to BrandId and OperatorId.
        /// </summary>
        private long groupSId = -1;
        public long GroupSId { get { return groupSId; } set { groupSId = value; } }
        private long brandId = -1;
        public long BrandId { get { return brandId; } set { brandId = value; } }
        private long operatorId = -1;
        public long OperatorId { get { return operatorId; } set { operatorId = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private string code = string.Empty;
        public string Code { get { return code; } set { code = value; } }
        private string model = string.Empty;
        public string Model { get { return model; } set { model = value; } }
        private string standard = string.Empty;
        public string Standard { get { return standard; } set { standard = value; } }
        private string relatedSoftware = string.Empty;
        /// <summary>关联软件的 Id 串</summary>
        public string RelatedSoftware { get { return relatedSoftware; } set { relatedSoftware = value; } }
        private string ipV4 = string.Empty;
        public string IpV4 { get { return ipV4; } set { ipV4 = value; } }
        private string ipV6 = string.Empty;
        public string IpV6 { get { return ipV6; } set { ipV6 = value; } }
        private string mac = string.Empty;
        public string Mac { get { return mac; } set { mac = value; } }
        private string dns = string.Empty;
        public string Dns { get { return dns; } set { dns = value; } }
        private string netmask = string.Empty;
        public string Netmask { get { return netmask; } set { netmask = value; } }
        private string sign = string.Empty;
        /// <summary>资产标识（UniqueS）的 Id 串</summary>
        public string Sign { get { return sign; } set { sign = value; } }
        private string purchaseOrderNO = string.Empty;
        public string PurchaseOrderNO { get { return purchaseOrderNO; } set { purchaseOrderNO = value; } }
        private string license = string.Empty;
        public string License { get { return license; } set { license = value; } }
        private string uploadFile = string.Empty;
        public string UploadFile { get { return uploadFile; } set { uploadFile = value; } }
        private long adminPort = 0;
        public long AdminPort { get { return adminPort; } set { adminPort = value; } }
        private double quantity = 0;
        /// <summary>保修期（月）</summary>
        public double Quantity { get { return quantity; } set { quantity = value; } }
        private double purchasePrice = 0;
        public double PurchasePrice { get { return purchasePrice; } set { purchasePrice = value; } }
        private DateTime? purchaseDate = null;
        public DateTime? PurchaseDate { get { return purchaseDate; } set { purchaseDate = value; } }
        private byte[] file = null;
        public byte[] File { get { return file; } set { file = value; } }
        #region 自定义查询字段
        /// <summary>
        /// Read-only value computed on each get from the table name and the stored upload file name
        /// through MediaFile.
        /// </summary>
        public string _ImageFile { get { return MediaFile(tableName, uploadFile); } }
        /// <summary>
        /// Joins name and code for display, e.g. Name "Server" and Code "A01" give "Server(A01)";
        /// the software window lists devices by this.
        /// </summary>
        public string NameCode2 { get { return name + "(" + code + ")"; } }
        #endregion
    }
}
