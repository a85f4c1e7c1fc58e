/*
 * Check combo box that lists CorS rows, showing each name with its id as the value. Init builds a
 * select over the CorS table, optionally filtered to one or more flags, and binds the returned
 * rows as name and id pairs.
 */
using System.Text;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xceed.Wpf.Toolkit;

namespace CorS.UC
{
    using CorS = ELLADOR.Data.Table.CorS;

    /// <summary>
    /// 供应商和会员控件
    /// </summary>
    public class UCCorS : CheckComboBox
    {
        #region 构造函数
        public UCCorS()
        {
            InitVar();
        }
        #endregion

        #region 初始化
        private void InitVar()
        {
            DisplayMemberPath = "Name";
            ValueMemberPath = "Id";
        }
        #endregion

        #region 公共函数
        //供应商flag为(EnumFlag.供应商等)
        public  void Init(params CorS.EnumFlag[] flag)
        {
            StringBuilder sbSql = new StringBuilder("select Id,Name from CorS ");
            int iFlag;
            // Each flag adds an OR term. For example, flags with values 1 and 2 build " where
            // Flag=1 or  Flag=2 or ", and the trailing "or " is then removed. With no flags, every
            // row is loaded.
            if (flag.Length>0)
            {
                sbSql.Append(" where ");
                foreach (CorS.EnumFlag item in flag)
                {
                    iFlag = (int)item;
                    sbSql.Append(" Flag=" + iFlag + " or ");
                }
                //去掉最后一个or
                sbSql.Remove(sbSql.Length - 3, 3);
            }

            var result = new System.Collections.Generic.List<NameAndValue>();
            foreach (System.Data.DataRow item in SQLdata.GetDataRows(sbSql.ToString()))
            {
                // Id is unboxed straight to long, so the column must hold 64-bit integers.
                result.Add(new NameAndValue() { Id = (long)item["Id"], Name = item["Name"] as string });
            }

            this.ItemsSource = result;
        }

        #endregion

        class NameAndValue
        {
            public string Name { get; set; }
            public long Id { get; set; }
        }
    }
}
