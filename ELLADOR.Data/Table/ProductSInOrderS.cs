/*
 * Stores and reads back the product lines of purchase, wholesale, distribution and unit price
 * adjustment documents in the ProductSInOrderS table. Insert writes one line through
 * OrderStockSql.Insert and keeps the returned Id. GetProductS turns a document's lines back into
 * ProductS objects that carry the line's price and quantity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 单据商品明细：采购单、批发单、配送单、库存单价调整表的商品行，以 RelatedOrderNO 关联单据。
    /// 明细不在原处修改，CPU 先删后插。
    /// </summary>
    public sealed class ProductSInOrderS : DataTableS
    {
        public enum EnumFlag
        {
            采购单 = 0,
            批发单 = 1,
            配送单 = 2,
            库存单价调整表 = 3,
        }
        internal EnumDatabaseStatus Insert()
        {
            // Flag is written as its numeric value; the Id comes from OrderStockSql.Insert's
            // return value.
            this.Id = OrderStockSql.Insert("ProductSInOrderS", "Flag,Price,ProductSId,Quantity,RelatedOrderNO",
                new object[] { (long)flag, price, productSId, quantity, relatedOrderNO });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 单据的商品行还原为 ProductS：_TempPrice、_TempQuantity 取自明细，其余取自商品（storeSId 给出库存与成本）。
        /// </summary>
        internal static ObservableCollection<ProductS> GetProductS(string relatedOrderNO, long? storeSId)
        {
            var coll = new ObservableCollection<ProductS>();
            // Price and Quantity are unboxed straight to double below, so those columns must hold
            // non-null floating values.
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSId,Price,Quantity from ProductSInOrderS where RelatedOrderNO=@p0 order by Id", new object[] { relatedOrderNO }))
            {
                // storeSId may be null and is passed through as is; lines whose product is not
                // found are skipped.
                var p = ProductS.GetObject(storeSId, (long)row["ProductSId"]);
                if (p == null) continue;
                p._TempPrice = (double)row["Price"];
                p._TempQuantity = (double)row["Quantity"];
                coll.Add(p);
            }
            return coll;
        }
        /// <summary>
        /// New lines default to a purchase line, with product Id -1 until one is set.
        /// </summary>
        private EnumFlag flag = EnumFlag.采购单;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private double price = 0;
        public double Price { get { return price; } set { price = value; } }
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        private double quantity = 0;
        public double Quantity { get { return quantity; } set { quantity = value; } }
        private string relatedOrderNO = string.Empty;
        public string RelatedOrderNO { get { return relatedOrderNO; } set { relatedOrderNO = value; } }
    }
}
