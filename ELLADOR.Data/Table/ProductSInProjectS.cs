/*
 * Keeps the product list lines of a project in the ProductSInProjectS table. Insert writes one
 * line, including its amount, and reads back the new Id. GetList returns a project's lines in
 * insert order, joined to ProductS and UniqueS so each line carries its product name, model and
 * brand.
 */
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 项目的商品清单行，经 ProjectSId 属于项目。
    /// </summary>
    public sealed class ProductSInProjectS : DataTableS
    {
        private const string tableName = "ProductSInProjectS";
        internal EnumDatabaseStatus Insert()
        {
            // The amount column is filled from the field behind _Sum.
            SQLdata.ExecuteNonQuery("insert into ProductSInProjectS(ProjectSId,ProductSId,Sum) values(@p0,@p1,@p2)",
                new object[] { projectSId, productSId, sum });
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 项目的清单行，商品名称、型号与品牌取自 ProductS。
        /// </summary>
        internal static ObservableCollection<ProductSInProjectS> GetList(long projectSId)
        {
            var coll = new ObservableCollection<ProductSInProjectS>();
            // The brand name comes from UniqueS through ProductS.BrandId. Because both joins are
            // left joins, a line whose product or brand row is missing is still returned, with
            // null names.
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSInProjectS.*,ProductS.Name as ProductSName,ProductS.Model as ProductSModel,UniqueS.Name as ProductSBrand from ProductSInProjectS left join ProductS on ProductS.Id=ProductSInProjectS.ProductSId left join UniqueS on UniqueS.Id=ProductS.BrandId where ProductSInProjectS.ProjectSId=@p0 order by ProductSInProjectS.Id",
                new object[] { projectSId }))
                coll.Add(new ProductSInProjectS()
                {
                    Id = (long)row["Id"],
                    projectSId = (long)row["ProjectSId"],
                    productSId = (long)row["ProductSId"],
                    sum = (double)row["Sum"],
                    productSName = row["ProductSName"] as string,
                    productSModel = row["ProductSModel"] as string,
                    productSBrand = row["ProductSBrand"] as string,
                });
            return coll;
        }
        private long projectSId = -1;
        /// <summary>
        /// Only code in this assembly can move a line to another project.
        /// </summary>
        public long ProjectSId { get { return projectSId; } internal set { projectSId = value; } }
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        #region 自定义查询字段
        private double sum = 0;
        /// <summary>行金额，清单合计与项目总价相比</summary>
        public double _Sum { get { return sum; } set { sum = value; NotifyPropertyChanged("_Sum"); } }
        private string productSName;
        public string _ProductSName { get { return productSName; } set { productSName = value; } }
        private string productSModel;
        public string _ProductSModel { get { return productSModel; } set { productSModel = value; } }
        private string productSBrand;
        public string _ProductSBrand { get { return productSBrand; } set { productSBrand = value; } }
        #endregion
    }
}
