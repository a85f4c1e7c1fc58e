/*
 * A ComboBox for picking a UserS record, showing each record's Name and using its Id as the
 * selected value. One of the Init overloads fills ItemsSource and must run before anything can be
 * chosen. The Selected properties then read the choice, with null, -1 or an empty string standing
 * for no selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;

using ELLADOR.Data.Table;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 选择员工
    /// </summary>
    public partial class UCUserSelect : ComboBox
    {
        /// <summary>
        /// 选择员工
        /// </summary>
        public UCUserSelect()
        {
            InitializeComponent();
            // These are set in code so that SelectedValue, and with it the SelectedObjectId
            // setter, match items by Id.
            DisplayMemberPath = "Name";
            SelectedValuePath = "Id";
        }

        /// <summary>
        /// 初始化（显示启用的指定类型员工）
        /// </summary>
        /// <param name="flag"></param>
        public void Init(params UserS.EnumFlag[] flag)
        {
            ItemsSource = UserS.GetList(UserS.EnumEnable.启用, flag);
        }

        /// <summary>
        /// 初始化董事/合作商
        /// </summary>
        /// <param name="canNull"></param>
        /// <param name="corSId"></param>
        public void Init(bool canNull, long corSId)
        {
            var userS = UserS.GetList(UserS.EnumEnable.启用, UserS.EnumFlag.客商);

            // The "无" placeholder gets the same CorSId, so the filter below keeps it at the top of
            // the list.
            if (canNull)
                userS.Insert(0, new UserS { Name = "无", CorSId = corSId });
            // Where is lazy, so the filter runs again each time the ComboBox enumerates its items.
            ItemsSource = userS.Where(f=>f.CorSId == corSId);
        }

        public void Init(long corSId, params UserS.EnumEnable[] enable)
        {
            ItemsSource = UserS.GetListForCorS(corSId, enable);
        }

        /// <summary>
        /// 选中用户
        /// </summary>
        public UserS SelectedObject
        {
            get
            {
                UserS user = SelectedItem as UserS;
                // An item whose Id is -1 counts as no selection.
                if (user == null || user.Id == -1)
                    return null;
                else
                    return user;
            }
            set
            {
                SelectedItem = value;
            }
        }
        public long SelectedObjectId
        {
            get
            {
                if (SelectedObject == null)
                    return -1;
                else
                    return SelectedObject.Id;
            }
            set
            {
                // This selects the item whose Id equals the value; an Id not in the list leaves
                // nothing selected.
                SelectedValue = value;
            }

        }
        public string SelectedObjectPhone
        {
            get
            {
                if (SelectedObject == null)
                    return string.Empty;
                else
                    return SelectedObject.Phone;
            }
        }
    }
}
