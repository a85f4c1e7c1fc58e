/*
 * Holds the lines of a repair order in the ProductSInRepairS table, keyed by OrderNO. Insert
 * writes every column and reads back the new Id, and GetList loads a whole order's lines in insert
 * order with the product name joined in. The ProductS property loads the product lazily and caches
 * it until ProductSId changes. EnableName, OutTableName and InTableName have no setters, so on a
 * new object they keep their empty defaults when inserted, and only rows read by GetList carry
 * stored values.
 */
using System.Collections.Generic;
using System.Data;

namespace ELLADOR.Data.Table
{
    public sealed class ProductSInRepairS : DataTableS
    {
        private const string tableName = "ProductSInRepairS";
        internal EnumDatabaseStatus Insert()
        {
            // YouPiFanXiu is stored as 1 or 0 and read back through SqlParts.ToBool.
            SQLdata.ExecuteNonQuery("insert into ProductSInRepairS(OrderNO,ProductSId,SN,YouPiFanXiu,Quantity,Cause,EnableName,OutTableName,InTableName,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9)",
                new object[] { orderNO, productSId, sN, youPiFanXiu ? 1L : 0L, quantity, cause, enableName, outTableName, inTableName, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        internal static List<ProductSInRepairS> GetList(string orderNO)
        {
            var list = new List<ProductSInRepairS>();
            // The where clause uses the unqualified OrderNO, which resolves to this table because
            // ProductS is only joined for its name.
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSInRepairS.*, ProductS.Name as ProductSName from ProductSInRepairS left join ProductS on ProductS.Id=ProductSInRepairS.ProductSId where OrderNO=@p0 order by ProductSInRepairS.Id", new object[] { orderNO }))
                list.Add(new ProductSInRepairS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    productSId = (long)row["ProductSId"],
                    _ProductSName = row["ProductSName"] as string,
                    sN = row["SN"] as string,
                    youPiFanXiu = SqlParts.ToBool(row["YouPiFanXiu"]),
                    quantity = (double)row["Quantity"],
                    cause = row["Cause"] as string,
                    enableName = row["EnableName"] as string,
                    outTableName = row["OutTableName"] as string,
                    inTableName = row["InTableName"] as string,
                    Note = row["Note"] as string,
                });
            return list;
        }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } internal set { orderNO = value; } }
        private long productSId = -1;
        /// <summary>
        /// Setting the Id clears the cached product, so the next ProductS read loads the new one.
        /// </summary>
        public long ProductSId { get { return productSId; } set { productSId = value; productS = null; } }
        private string productSName;
        public string _ProductSName { get { return productSName; } set { productSName = value; } }
        private ProductS productS;
        /// <summary>按 ProductSId 读取的商品（表格显示其名称）。</summary>
        public ProductS ProductS
        {
            get
            {
                // No query runs while the Id is still -1, and a product is loaded without a store
                // (null). A lookup that returns null is tried again on the next read.
                if (productS == null && productSId != -1) productS = ProductS.GetObject(null, productSId);
                return productS;
            }
        }
        private string sN = string.Empty;
        public string SN { get { return sN; } set { sN = value; } }
        private bool youPiFanXiu = false;
        public bool YouPiFanXiu { get { return youPiFanXiu; } set { youPiFanXiu = value; } }
        /// <summary>
        /// A new line starts with a quantity of 1.
        /// </summary>
        private double quantity = 1;
        public double Quantity { get { return quantity; } set { quantity = value; } }
        private string cause = string.Empty;
        public string Cause { get { return cause; } set { cause = value; } }
        private string enableName = string.Empty;
        public string EnableName { get { return enableName; } }
        private string outTableName = string.Empty;
        public string OutTableName { get { return outTableName; } }
        private string inTableName = string.Empty;
        public string InTableName { get { return inTableName; } }
    }
}
