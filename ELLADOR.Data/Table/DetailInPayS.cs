/*
 * Holds the detail lines of a payment document, each linked by RelatedOrderNO to the owning
 * document's number and carrying a name and an amount. Insert writes a line and takes its new Id.
 * GetList reads all lines of one document back in Id order, so lines return in the order they were
 * written.
 */
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 收付款单的明细行，以 RelatedOrderNO 关联 PayS.OrderNO。
    /// </summary>
    public sealed class DetailInPayS : DataTableS
    {
        private const string tableName = "DetailInPayS";

        /// <summary>
        /// Internal and unchecked: it runs no field validation and sends no CPU notification.
        /// </summary>
        internal EnumDatabaseStatus Insert()
        {
            SQLdata.ExecuteNonQuery("insert into DetailInPayS(RelatedOrderNO,Name,Money,Note) values(@p0,@p1,@p2,@p3)",
                new object[] { relatedOrderNO, name, money, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        public static ObservableCollection<DetailInPayS> GetList(string relatedOrderNO)
        {
            var coll = new ObservableCollection<DetailInPayS>();
            foreach (DataRow row in SQLdata.GetDataRows("select * from DetailInPayS where RelatedOrderNO=@p0 order by Id", new object[] { relatedOrderNO }))
                coll.Add(new DetailInPayS
                {
                    Id = (long)row["Id"],
                    relatedOrderNO = row["RelatedOrderNO"] as string,
                    name = row["Name"] as string,
                    money = (double)row["Money"],
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private string relatedOrderNO = string.Empty;
        public string RelatedOrderNO { get { return relatedOrderNO; } internal set { relatedOrderNO = value; } }
        private string name = string.Empty;
        /// <summary>
        /// Name and Money raise change notifications, so bound views update when a line is edited.
        /// </summary>
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; NotifyPropertyChanged("Money"); } }
    }
}
