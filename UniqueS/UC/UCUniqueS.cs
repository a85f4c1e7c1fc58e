/*
 * ComboBox of basic-data items of one flag. Init loads the normal items, Name is shown and Id is
 * the value, and SelectedObjectId reads the chosen Id or -1.
 */
using System.Windows.Controls;

namespace UniqueS.UC
{
    using UniqueS = ELLADOR.Data.Table.UniqueS;

    /// <summary>
    /// 选择基础资料（某一 Flag 的 UniqueS）
    /// </summary>
    public class UCUniqueS : ComboBox
    {
        public UCUniqueS()
        {
            DisplayMemberPath = "Name";
            SelectedValuePath = "Id";
        }

        /// <summary>
        /// 初始化（显示正常的指定种类资料）
        /// </summary>
        public void Init(UniqueS.EnumFlag flag)
        {
            ItemsSource = UniqueS.GetList(flag, UniqueS.EnumEnable.普通);
        }

        /// <summary>
        /// 未选时为 -1
        /// </summary>
        public long SelectedObjectId
        {
            get
            {
                UniqueS u = SelectedItem as UniqueS;
                return u == null ? -1 : u.Id;
            }
            // Setting selects the item whose Id matches. An unknown id such as -1 leaves no item
            // selected, and the getter then returns -1.
            set { SelectedValue = value; }
        }
    }
}
