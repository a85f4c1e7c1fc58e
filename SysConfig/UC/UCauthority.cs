/*
 * List box of permission rows for one user. Init adds one Authority row per name, seeded from the
 * user's GetAuthority, either as a checkbox or as a level combo box. A caller reads each row's
 * DataTableText and EA back. Items are only ever added, so rows accumulate across Init calls.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace SysConfig.UC
{
    /// <summary>
    /// 权限列表: 每项一个权限名和用户的权限, 可编辑
    /// </summary>
    public class UCauthority : ListBox
    {
        /// <param name="check">true 为有/无 (报表, POS), false 为选择权限级别 (系统)</param>
        public void Init(UserS user, bool check, DataTableText[] list)
        {
            // Enum values are turned into their names and passed to the string overload.
            Init(user, check, list.Select(x => x.ToString()).ToArray());
        }

        public void Init(UserS user, bool check, string[] list)
        {
            foreach (var item in list)
                this.Items.Add(new Authority(item, user.GetAuthority(item), check));
        }

        /// <summary>
        /// 一项权限
        /// </summary>
        public class Authority : DockPanel
        {
            private readonly CheckBox checkBox;
            private readonly ComboBox comboBox;

            public Authority(string name, UserS.EnumAuthority authority, bool check)
            {
                DataTableText = name;
                if (check)
                {
                    // The box is checked for any level at or above ReadOnly. For example, Edit
                    // shows checked and None shows unchecked.
                    checkBox = new CheckBox { Content = name, IsChecked = authority >= UserS.EnumAuthority.ReadOnly };
                    this.Children.Add(checkBox);
                    // A check row has no combo box, so EA tells the mode by which control is
                    // non-null.
                    return;
                }
                // Distinct drops the repeated entries Enum.GetValues returns when several names
                // share one value.
                comboBox = new ComboBox { Width = 100, ItemsSource = Enum.GetValues(typeof(UserS.EnumAuthority)).Cast<UserS.EnumAuthority>().Distinct(), SelectedItem = authority };
                this.Children.Add(comboBox);
                this.Children.Add(new Label { Content = name });
            }

            /// <summary>
            /// 权限名
            /// </summary>
            public string DataTableText { get; private set; }

            /// <summary>
            /// 权限级别
            /// </summary>
            public UserS.EnumAuthority EA
            {
                get
                {
                    // A check row reads back only as Edit or None, so a ReadOnly level comes back
                    // as Edit after a round trip.
                    if (checkBox != null) return checkBox.IsChecked == true ? UserS.EnumAuthority.Edit : UserS.EnumAuthority.None;
                    // An empty combo selection counts as None.
                    return comboBox.SelectedItem == null ? UserS.EnumAuthority.None : (UserS.EnumAuthority)comboBox.SelectedItem;
                }
            }
        }
    }
}
