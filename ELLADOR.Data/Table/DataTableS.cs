/*
 * Provides the shared base for table-backed records: an Id, an owning user id, a Note that raises
 * change notifications, and helpers that build SQL text by string concatenation and run it through
 * SQLdata. Derived classes such as ProductSInWeiBaoS write their own insert, update and delete
 * statements, quote text with SqlText, and map query rows back into objects. Checks and operations
 * report an EnumDatabaseStatus, as HaveAuthority and the ProductSInWeiBaoS methods do. Condition
 * helpers turn arrays into parenthesised OR clauses. FormatSelectSqlString rewrites
 * underscore-prefixed extra fields in a where clause to the table columns they alias.
 */
using System;
using System.Text;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;

namespace ELLADOR.Data.Table
{
    public class DataTableS : INotifyPropertyChanged
    {
        /// <summary>
        /// Status codes returned by data operations and checks. Each member has an explicit value,
        /// with 操作失败 at 0 and 操作成功 at 1, so reordering members leaves the numbers unchanged.
        /// </summary>
        public enum EnumDatabaseStatus
        {
            操作失败 = 0,
            操作成功 = 1,
            库存不足 = 2,
            当前项目不支持此功能 = 3,
            数据行被其它用户修改_请重新加载数据 = 4,
            数据已存在_不能重复插入 = 5,
            数据已被使用_不能删除 = 6,
            数据已入账_禁止操作 = 7,
            数据不存在或已移除 = 8,
            存在关联的引用 = 9,
            单位不能为空 = 10,
            数据字段验证不通过 = 11,
            停用或作废单据禁止修改 = 12,
            未入账单据不能作废 = 13,
            编号已存在或为空 = 14,
            结束日期不能小于等于开始日期 = 15,
            权限不足 = 16,
            明细记录不能为空 = 17,
            机器号验证失败 = 18,
            仓库验证失败 = 19,
            支付方式验证失败 = 20,
            客商验证失败 = 21,
            经办人验证失败 = 22,
            服务级别验证失败 = 23,
            金额验证失败 = 24,
            发票号码验证失败 = 25,
            车辆验证失败 = 26,
            名称不能为空 = 27,
            类别不能为空 = 28,
            会员卡号为空或者已存在 = 29,
            单号不能为空 = 30,
            物料清单明细不能为空 = 31,
            故障描述不能为空 = 32,
            缺乏相关联单据 = 33,
            当前状态无法编辑 = 34,
            状态未修改 = 35,
            系统内置字段禁止编辑 = 36,
            当前项目存在未完成的任务或问题反馈 = 37,
            开始日期不能为空 = 38,
            结束日期不能为空 = 39,
            项目计划不能为空 = 40,
            转出银行与转入银行不可相同 = 41,
            盘点状态禁止出入库 = 42,
            当前盘点仓库已开始或盘点日期错误 = 43,
            当前订单已存在物流 = 44,
            可采购的物料清单不能包含免库存商品 = 45,
            连锁门店标识为空或已存在 = 46,
        }
        /// <summary>
        /// 只更新部分字段时选择要写的字段。
        /// </summary>
        public enum EnumUpdate
        {
            /// <summary>里程与结束日期</summary>
            Mileage_DateEnd,
        }

        /// <summary>
        /// Stays -1 until a row is loaded or inserted. ProductSInWeiBaoS.Insert assigns it from the
        /// last insert id, and the Update and Delete methods build their where clause from it.
        /// </summary>
        private long id = -1;
        /// <summary>
        /// 标识ID
        /// </summary>
        public long Id { get { return id; } set { id = value; } }
        private long userSId = -1;
        /// <summary>
        /// Starts at -1 and can be set only from within this assembly.
        /// </summary>
        public long UserSId { get { return userSId; } internal set { userSId = value; } }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, e.g. it's
        /// becomes it''s. Null stays null, and concatenating null into a statement gives an empty
        /// literal ''.
        /// </summary>
        protected static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// True when the scalar query returns an Id for any row whose Code matches through like
        /// rather than =.
        /// </summary>
        protected bool CodeIsExists(string tableName, string code)
        {
            //不能有重复编号
            return (SQLdata.ExecuteScalar("select Id from " + tableName + " where Code like '" + SqlText(code) + "'") != null);
        }
        /// <summary>
        /// Builds the client path of an uploaded file as media directory + table name + separator +
        /// file name. SQLite configurations get a backslash and others a forward slash. A null or
        /// empty file name gives an empty string.
        /// </summary>
        internal string MediaFile(string tableName, string uploadFileName)
        {
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(tableName));
            if (!string.IsNullOrEmpty(uploadFileName))
                return DbDefine.MediaFileDirForClient + tableName + ((SQLdata.SqlConfig.DataType == DataType.SQLITE) ? "\\" : "/") + uploadFileName;
            else
                return string.Empty;
        }
        internal void Delete(string tableName)
        {
            // Deletes by this record's current Id from the named table.
            SQLdata.ExecuteNonQuery("delete from " + tableName + " where Id=" + this.Id);
        }
        /// <summary>
        /// Keys on the first two characters plus the characters at positions 8 and 9, e.g. a number
        /// starting "CG" with "DD" at position 8 gives "CGDD". orderNO needs at least 10 characters
        /// or Substring throws. Unknown keys give an empty string.
        /// </summary>
        protected string GetOrderTypeNameByOrderNO(string orderNO)
        {
            switch (orderNO.Substring(0, 2) + orderNO.Substring(8, 2))
            {
                case "CGDD": return "采购订单";
                case "CGTH": return "采购退货";
                case "CGZP": return "采购赠品";
                case "PFDD": return "批发订单";
                case "PFTH": return "批发退货";
                case "PFZP": return "批发赠品";
                case "CKDB": return "仓库调拨";
                case "CKPD": return "仓库盘点";
                case "PSLS": return "零售单";
                case "PSCY": return "餐饮单";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Appends the where clause only when it starts with "where " after leading blanks;
        /// otherwise the condition is dropped and only "select " + header is returned. Each "
        /// _Alias" token in the clause is swapped for the table.column defined as Alias in the
        /// header. For example, header "P.Id, U.Name as UserSName from ..." with " where _UserSName
        /// like 'x'" becomes "... where U.Name like 'x'".
        /// </summary>
        protected string FormatSelectSqlString(string sqlHeader, string whereString)
        {
            StringBuilder strBuilder = new StringBuilder("select " + sqlHeader);
            if (whereString.TrimStart().StartsWith("where "))
            {
                string aliasDefinition;
                // Each match is whitespace followed by an underscore name, such as " _UserSName".
                System.Text.RegularExpressions.MatchCollection colls = System.Text.RegularExpressions.Regex.Matches(whereString, "\\s_[a-zA-z0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                foreach (System.Text.RegularExpressions.Match mat in colls)
                {
                    //只会查询附加字段
                    aliasDefinition = System.Text.RegularExpressions.Regex.Match(sqlHeader, "[a-zA-z0-9]+\\.[a-zA-z0-9]+[\\s]+(as|AS)[\\s]+" + mat.Value.Trim().Remove(0, 1), System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value;
                    // Splitting "table.column as Alias" on "as" keeps table.column as the
                    // replacement. When the header has no such alias, the split yields an empty
                    // string and the token is removed from the condition.
                    whereString = whereString.Replace(mat.Value.Trim(), System.Text.RegularExpressions.Regex.Split(aliasDefinition, "\\s+as\\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase)[0]);
                }
                strBuilder.Append(whereString);
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// Joins each element into an OR chain of integer equalities. Table "T", flag "Type" and
        /// [1, 3] give "(T.Type=1 or T.Type=3 )". A null or empty array gives an empty string.
        /// </summary>
        internal static string FormatArrayToIntIncludeOr(string tableName, string flagName, Array array)
        {
            //格式化数组为条件语句，整数类型
            if (array == null || array.Length == 0) return string.Empty;
            string typedesc = (string.IsNullOrEmpty(tableName) ? "" : tableName + ".") + flagName + "=";
            StringBuilder typeBuilder = new StringBuilder();
            typeBuilder.Append("  (");
            foreach (object ar in array)
                typeBuilder.Append(typedesc + Convert.ToInt32(ar) + " or ");
            // Drops the trailing "or " left by the last element. The space before it stays, inside
            // the closing parenthesis.
            typeBuilder.Remove(typeBuilder.Length - 3, 3);
            typeBuilder.Append(")");
            return typeBuilder.ToString().Trim();
        }
        /// <summary>
        /// Like FormatArrayToIntIncludeOr, but with quoted like comparisons, and elements whose
        /// text is empty are skipped. Flag "F" with ["A", ""] gives "(F like 'A' )". When every
        /// element is empty, the result is an empty string rather than "()".
        /// </summary>
        internal static string FormatArrayToStringIncludeOr(string tableName, string flagName, Array array)
        {
            //格式化数组为条件语句，字符串类型
            if (array == null || array.Length == 0) return string.Empty;
            string typedesc = (string.IsNullOrEmpty(tableName) ? "" : tableName + ".") + flagName + " like '";
            StringBuilder typeBuilder = new StringBuilder();
            foreach (object ar in array)
                if (!string.IsNullOrEmpty(ar.ToString()))
                    typeBuilder.Append(typedesc + SqlText(ar.ToString()) + "' or ");
            if (typeBuilder.Length == 0)
                return string.Empty;
            else
            {
                typeBuilder.Insert(0, " (");
                typeBuilder.Remove(typeBuilder.Length - 3, 3);
                typeBuilder.Append(")");
                return typeBuilder.ToString().Trim();
            }
        }
        /// <summary>
        /// Creates a new instance of the runtime type with a constructor matching args, then copies
        /// each public property whose CanWrite is true from this object. The event subscribers of
        /// PropertyChanged are not copied.
        /// </summary>
        public object CloneObject(object[] args)
        {
            Type type = this.GetType();
            System.Reflection.PropertyInfo[] infos = type.GetProperties();
            // args must match a constructor of the runtime type, or InvokeMember throws.
            object obj = type.InvokeMember("", System.Reflection.BindingFlags.CreateInstance, null, this, args);
            foreach (System.Reflection.PropertyInfo info in infos)
                if (info.CanWrite)
                {
                    // Values are copied as they are, so reference-typed properties end up shared
                    // by both objects.
                    info.SetValue(obj, info.GetValue(this, null), null);
                }
            return obj;
        }
        public string GetNameById(string tableName, long id)
        {
            object val = SQLdata.ExecuteScalar("select Name from " + tableName + " where Id=" + id);
            // A missing row gives an empty string.
            if (val == null) return string.Empty;
            return val.ToString();
        }
        /// <summary>
        /// Looks up the names of several ids in one OR query and joins the non-empty ones with ";"
        /// in the order the rows come back. A repeated id matches its row once. A null or empty
        /// array gives an empty string.
        /// </summary>
        public string GetNameById(string tableName, string[] id)
        {
            if (id == null || id.Length == 0) return string.Empty;
            StringBuilder strBuilder = new StringBuilder("select Name from " + tableName + " where ");
            foreach (string itemId in id)
            {
                // long.Parse throws FormatException for an id that is not a whole number.
                strBuilder.Append(" Id=" + long.Parse(itemId) + " or ");
            }
            // Removing three characters drops the final "or " so the statement ends after the last
            // Id condition.
            System.Data.DataRowCollection rows = SQLdata.GetDataRows(strBuilder.Remove(strBuilder.Length - 3, 3).ToString());
            // The builder is cleared and reused for the result text.
            strBuilder.Clear();
            foreach (System.Data.DataRow row in rows)
            {
                var name = row["Name"] as string;
                if (string.IsNullOrEmpty(name)) continue;
                strBuilder.Append(name + ";");
            }
            if (strBuilder.Length == 0) return string.Empty;
            // Strips the trailing separator: names A and B give "A;B".
            return strBuilder.Remove(strBuilder.Length - 1, 1).ToString();
        }
        /// <summary>
        /// The row the query returns is taken as the latest number for the header. Its suffix is
        /// incremented and padded to at least four digits: AB0012 gives AB0013, no row gives
        /// AB0001, and 9999 gives 10000. A query failure gives an empty string. A non-numeric
        /// suffix leaves number at 0, giving the header plus 0000.
        /// </summary>
        protected string GetNextOrderNO(string tableName, string orderNOHeader)
        {
            int number = 0;
            System.Data.DataRow row = null;
            try
            {
                row = SQLdata.GetDataRow("select OrderNO from " + tableName +
                    " where OrderNO like '" + SqlText(orderNOHeader) + "%' ",
                    "Id", false);
            }
            catch { return string.Empty; }
            if (row == null) number = 1;
            else
            {
                // Replace removes every occurrence of the header, not only the prefix, before the
                // rest is parsed.
                if (int.TryParse(row["OrderNO"].ToString().Replace(orderNOHeader, string.Empty), out number))//编号处理方式
                    number++;
                else
                    System.Diagnostics.Debug.Assert(false);
            }
            return orderNOHeader + number.ToString("D4");
        }
        
        //1=录入者部门权限修改 2=录入者本人权限修改 其它=不限制
        protected EnumDatabaseStatus HaveAuthority(long oldUserId, long newUserId)
        {
            switch (SysConfig.SysConfigParams.EditMode)
            {
                case 2L:
                    //本人权限修改
                    return (oldUserId == newUserId ? EnumDatabaseStatus.操作成功 : EnumDatabaseStatus.权限不足);
                case 1L:
                    //部门权限修改
                    {
                        // Each user's GroupSId comes from its own query. When both lookups return
                        // null, the nullable values compare equal and the check succeeds.
                        long? oldGroupSId = (long?)SQLdata.ExecuteScalar("select GroupSId from UserS where Id=" + oldUserId);
                        long? newGroupSId = (long?)SQLdata.ExecuteScalar("select GroupSId from UserS where Id=" + newUserId);
                        return (oldGroupSId == newGroupSId) ? EnumDatabaseStatus.操作成功 : EnumDatabaseStatus.权限不足;
                    }
                default:
                    return EnumDatabaseStatus.操作成功;
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; of the properties here, only
        /// Note calls it.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region 自定义查询字段
        private string userSName;
        /// <summary>
        /// The leading underscore marks an extra query field. FormatSelectSqlString maps this form
        /// back to its table.column in where clauses.
        /// </summary>
        public string _UserSName { get { return userSName; } set { userSName = value; } }
        #endregion

        /// <summary>
        /// Starts empty rather than null; its setter notifies so bound views refresh after an edit.
        /// </summary>
        private string note = string.Empty;
        public string Note
        {
            get { return note; }
            set { note = value; NotifyPropertyChanged("Note"); }
        }
    }
    /// <summary>
    /// A product line of the ProductSInWeiBaoS table: code, name, standard, quantity and note
    /// attached to an order number. It has its own insert, update, delete and list loading built on
    /// the base class helpers.
    /// </summary>
    public sealed class ProductSInWeiBaoS : DataTableS
    {
        private const string tableName = "ProductSInWeiBaoS";
        public static string TableName { get { return tableName; } }
        /// <summary>
        /// Writes the text fields as quoted literals and quantity as a number, then reads back the
        /// new row's Id so later Update and Delete calls target it. It returns 操作成功 without
        /// inspecting the outcome.
        /// </summary>
        internal EnumDatabaseStatus Insert()
        {
            SQLdata.ExecuteNonQuery("insert into ProductSInWeiBaoS " +
                "(OrderNO,Code,Name,Standard,Note,Quantity) VALUES('" +
                SqlText(orderNO) + "','" + SqlText(code) + "','" + SqlText(name) + "','" + SqlText(standard) + "','" + SqlText(Note) + "'," + quantity + ")");
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        internal EnumDatabaseStatus Update()
        {
            // Overwrites every column of the row with this object's Id, OrderNO included.
            SQLdata.ExecuteNonQuery("UPDATE ProductSInWeiBaoS SET OrderNO='" + SqlText(orderNO) + "',Code='" + SqlText(code) + "'" +
                ",Name='" + SqlText(name) + "',Standard='" + SqlText(standard) + "',Note='" + SqlText(Note) + "',Quantity=" + quantity +
                " where Id=" + this.Id);
            return EnumDatabaseStatus.操作成功;
        }
        internal EnumDatabaseStatus Delete()
        {
            // Same effect as the base Delete(tableName), with the table name fixed.
            SQLdata.ExecuteNonQuery("DELETE FROM ProductSInWeiBaoS where Id=" + this.Id);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// Loads each line whose OrderNO matches through like. No % is added, so the pattern covers
        /// the given number only, not numbers that begin with it.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<ProductSInWeiBaoS> GetList(string orderNO)
        {
            System.Collections.ObjectModel.ObservableCollection<ProductSInWeiBaoS> coll = new System.Collections.ObjectModel.ObservableCollection<ProductSInWeiBaoS>();
            ProductSInWeiBaoS tableS;
            foreach (System.Data.DataRow row in SQLdata.GetDataRows(
                "select * from ProductSInWeiBaoS where OrderNO like '" + SqlText(orderNO) + "'"))
            {
                tableS = RowToClass(row);
                if (tableS != null)
                    coll.Add(tableS);
            }
            return coll;
        }
        private static ProductSInWeiBaoS RowToClass(System.Data.DataRow row)
        {
            // Returns null for a null row, which GetList skips.
            if (row == null) return null;
            // Id must come back as long and Quantity as double, or the unboxing casts throw
            // InvalidCastException. Text columns holding DBNull become null through "as string".
            // Note goes through its property, so it raises a notification.
            return new ProductSInWeiBaoS()
            {
                Id = (long)row["Id"],
                orderNO = row["OrderNO"] as string,
                code = row["Code"] as string,
                name = row["Name"] as string,
                Note = row["Note"] as string,
                quantity = (double)row["Quantity"],
                standard = row["Standard"] as string,
            };
        }
        private string orderNO = string.Empty;
        /// <summary>
        /// The setter is internal, so only code in this assembly can move a line to another order
        /// number.
        /// </summary>
        public string OrderNO { get { return orderNO; } internal set { orderNO = value; } }
        private string code = string.Empty;
        public string Code { get { return code; } set { code = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private string standard = string.Empty;
        public string Standard { get { return standard; } set { standard = value; } }
        private double quantity = 0;
        public double Quantity { get { return quantity; } set { quantity = value; } }
    }
}
