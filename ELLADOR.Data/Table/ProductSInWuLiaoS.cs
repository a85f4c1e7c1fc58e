/*
 * Maps one bill-of-materials row to the ProductSInWuLiaoS table: Insert writes the product, the
 * finished item, the quantity and the cost share, then takes back the key the database generated.
 */
namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 物料清单的一行：成品 WuLiaoId（ProductS.Id）由 Quantity 个 ProductSId 组成，成本占比 Percent。
    /// </summary>
    public sealed class ProductSInWuLiaoS : DataTableS
    {
        private const string tableName = "ProductSInWuLiaoS";

        internal EnumDatabaseStatus Insert()
        {
            SQLdata.ExecuteNonQuery("insert into ProductSInWuLiaoS(ProductSId,WuLiaoId,Quantity,Percent) values(@p0,@p1,@p2,@p3)",
                new object[] { productSId, wuLiaoId, quantity, percent });
            // Reads the key just generated by the insert, so this object now refers to its saved
            // row.
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// Defaults to -1; Insert writes whatever values are held, with no check in this class.
        /// </summary>
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        private long wuLiaoId = -1;
        public long WuLiaoId { get { return wuLiaoId; } set { wuLiaoId = value; } }
        private double quantity = 0;
        public double Quantity { get { return quantity; } set { quantity = value; } }
        private double percent = 0;
        public double Percent { get { return percent; } set { percent = value; } }
    }
}
