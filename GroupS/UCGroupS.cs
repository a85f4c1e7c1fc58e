/*
 * A combo box listing the 普通 categories of one kind; it shows Name and selects by Id. Init must be
 * called to fill it.
 */
using System.Windows.Controls;
using Group = ELLADOR.Data.Table.GroupS;

namespace GroupS
{
    /// <summary>
    /// 分组选择: 一种标志的分组
    /// </summary>
    public class UCGroupS : ComboBox
    {
        public UCGroupS()
        {
            this.DisplayMemberPath = "Name";
            this.SelectedValuePath = "Id";
        }

        public void Init(Group.EnumFlag flag)
        {
            this.ItemsSource = Group.GetList(flag, Group.EnumEnable.普通);
        }

        /// <summary>
        /// 所选分组的Id, 没有选择时为-1
        /// </summary>
        public long SelectedObjectId
        {
            // SelectedValue is the Id taken through SelectedValuePath, boxed as long, so the cast
            // holds.
            get { return this.SelectedValue == null ? -1 : (long)this.SelectedValue; }
            set { this.SelectedValue = value; }
        }
    }
}
