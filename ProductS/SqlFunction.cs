/*
 * Builds per-store stock data for one product: one query joins each enabled store with its stock
 * row for the product and two sums of ProductSIO quantities, and a loop then turns the rows into
 * one StoreSProperty for each enabled store. StoreSProperty holds these values for grid editing;
 * when a row edit is committed, EndEdit checks the quantity limits and saves them back for that
 * product and store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using DrateNo.Utility;

namespace ProductS
{
    internal class SqlFunction
    {

        /// <summary>
        /// 获取商店存货进出量及在售商品信息的属性值
        /// </summary>
        /// <param name="productSId"></param>
        /// <returns></returns>
        public IEnumerable<StoreSProperty> GetStoreSProperty(long productSId)
        {
            // -1 is taken as no valid product and gives null, not an empty list.
            if (productSId == -1) return null; //销售内码不正确
            //获取商店的进货量
            StringBuilder sbIn = new StringBuilder();
            // The product id is put into the first join as text, and also passed as @p0 for the
            // two ProductSIO subqueries.
            sbIn.Append("select ProductSIO_1.Quantity as QuantityOut,ProductSIO.Quantity as QuantityIn,StoreS.Id,StoreS.Name,ProductSInStoreS.AveragePrice,ProductSInStoreS.Quantity,ProductSInStoreS.QuantityMax,ProductSInStoreS.QuantityMin ");
            sbIn.Append(" from StoreS  left join ProductSInStoreS on ProductSInStoreS.StoreSId=StoreS.Id and ProductSInStoreS.ProductSId=" + productSId);
            // QuantityIn sums the product's ProductSIO rows with Enable=0 whose RelatedOrderNO
            // matches one set of LIKE patterns, grouped by store; the next join sums a second set
            // of patterns as QuantityOut.
            sbIn.Append(" left join (select StoreSId,sum(Quantity) as Quantity from ProductSIO where ProductSId=@p0 and Enable=0 and (RelatedOrderNO like 'PF%TH%' or RelatedOrderNO like 'CG%DD%' or RelatedOrderNO like 'CG%ZP%') group by StoreSId) as ProductSIO on ProductSIO.StoreSId=StoreS.Id");
            sbIn.Append(" left join (select StoreSId,sum(Quantity) as Quantity from ProductSIO where ProductSId=@p0 and Enable=0 and (RelatedOrderNO like 'PF%DD%' or RelatedOrderNO like 'PF%ZP%' or RelatedOrderNO like 'CG%TH%') group by StoreSId) as ProductSIO_1 on ProductSIO_1.StoreSId=StoreS.Id");
            sbIn.Append(" where StoreS.Id in (select Id from StoreS where Enable=0)");
            DataRowCollection storeSInAndOut = SQLdata.GetDataRows(sbIn.ToString(), new object[] { productSId });
            
            List<StoreSProperty> storeSProperties = new List<StoreSProperty>();
            StoreSProperty storeS;
            // The outer loop lists enabled stores on their own, so each enabled store gets exactly
            // one entry even if none of its values are set.
            foreach (DataRow storeSbaseRow in SQLdata.GetDataRows("select Id from StoreS where Enable=0"))
            {
                storeS = new StoreSProperty();
                storeS.Id = (long)storeSbaseRow["Id"];
                storeS.ProductSId = productSId;
                foreach (DataRow row in storeSInAndOut)
                {
                    // Rows of other stores are skipped. If one store matches several rows, In and
                    // Out are added up and every other field takes the last row's value.
                    if ((long)row["Id"] != (long)storeSbaseRow["Id"]) continue;
                    // A DBNull from a left join that found nothing counts as 0, so a store with no
                    // stock row or movements shows zeros.
                    storeS.QuantityIn += row["QuantityIn"] is DBNull ? 0 : (double)row["QuantityIn"];
                    storeS.QuantityOut += row["QuantityOut"] is DBNull ? 0 : (double)row["QuantityOut"];
                    storeS.StoreSName = row["Name"] as string;
                    storeS.AveragePrice = (row["AveragePrice"] is DBNull ? 0 : (double)row["AveragePrice"]);
                    storeS.Quantity = (row["Quantity"] is DBNull ? 0 : (double)row["Quantity"]);
                    storeS.QuantityMax = (row["QuantityMax"] is DBNull ? 0 : (double)row["QuantityMax"]);
                    storeS.QuantityMin = (row["QuantityMin"] is DBNull ? 0 : (double)row["QuantityMin"]);
                }
                storeSProperties.Add(storeS);
            }
            return storeSProperties;
        }
    }

    /// <summary>
    /// 商店属性
    /// </summary>
    class StoreSProperty : System.ComponentModel.IEditableObject, System.ComponentModel.INotifyPropertyChanged
    {
        #region INotifyPropertyChanged 成员

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only for QuantityMin in EndEdit, so a bound grid refreshes after min is reset;
        /// the other setters raise no event.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        private long id;
        /// <summary>EndEdit 保存库存上下限所属的商品</summary>
        internal long ProductSId { get; set; }
        private string storeSName;
        private double quantityIn;
        private double quantityOut;
        private double quantity;
        private double quantityMin;
        private double quantityMax;
        private double averagePrice;

        public long Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        public string StoreSName
        {
            get { return this.storeSName; }
            set { this.storeSName = value; }
        }
        public double  QuantityIn
        {
            get { return this.quantityIn; }
            set { this.quantityIn = value; }
        }
        public double QuantityOut
        {
            get { return this.quantityOut; }
            set { this.quantityOut = value; }
        }
        public double Quantity
        {
            get { return this.quantity; }
            set { this.quantity = value; }
        }
        public double QuantityMin
        {
            get { return this.quantityMin; }
            set { this.quantityMin = value; }
        }
        public double QuantityMax
        {
            get { return this.quantityMax; }
            set { this.quantityMax = value; }
        }
        public double AveragePrice
        {
            get { return this.averagePrice; }
            set { this.averagePrice = value; }
        }

        #region IEditableObject 成员

        void System.ComponentModel.IEditableObject.BeginEdit()
        {
        }

        void System.ComponentModel.IEditableObject.CancelEdit()
        {
        }

        /// <summary>
        /// Runs when a grid row edit is committed. Equal min and max pass. If min exceeds max, min
        /// resets to 0 instead of the edit being rejected, because CancelEdit does nothing. The
        /// limits are then saved to the product's stock row in that store.
        /// </summary>
        void System.ComponentModel.IEditableObject.EndEdit()
        {
            if ((this.QuantityMin > this.QuantityMax))
            {
                MessageWindow.Show("库存上限必须大于库存下限");
                QuantityMin = 0;
                NotifyPropertyChanged("QuantityMin");
            }
            // Saves both limits on every committed edit, even when nothing was changed.
            ProductSInStoreS.UpdateQuantityLimit(ProductSId, Id, QuantityMin, QuantityMax);
        }

        #endregion
    }
}
