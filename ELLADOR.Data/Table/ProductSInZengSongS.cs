/*
 * Stores one gift line of a retail sale. Insert writes the order number, product, quantity,
 * approving user, note and a freshly generated GUID text, then takes back the new row Id.
 */
using System;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 零售单的赠送商品，以 RelatedOrderNO 关联 PosOrderS.OrderNO；UserSId 为批准赠送的人。
    /// GuidString 供离线数据上传时去重。
    /// </summary>
    public sealed class ProductSInZengSongS : DataTableS
    {
        private const string tableName = "ProductSInZengSongS";

        internal EnumDatabaseStatus Insert()
        {
            // A new GUID is made on every call, so calling Insert twice on one object gives two
            // rows with different GuidString values.
            SQLdata.ExecuteNonQuery("insert into ProductSInZengSongS(RelatedOrderNO,ProductSId,Quantity,UserSId,Note,GuidString) values(@p0,@p1,@p2,@p3,@p4,@p5)",
                new object[] { relatedOrderNO, productSId, quantity, UserSId, Note, Guid.NewGuid().ToString() });
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        private string relatedOrderNO = string.Empty;
        /// <summary>
        /// Only code in this assembly can set the order number the line belongs to.
        /// </summary>
        public string RelatedOrderNO { get { return relatedOrderNO; } internal set { relatedOrderNO = value; } }
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        private double quantity = 0;
        public double Quantity { get { return quantity; } set { quantity = value; } }
    }
}
