/*
 * Edits a group's name: Init takes an existing group, or builds a new one for the given flag, and
 * the OK button saves it, inserting when Id is -1 and updating otherwise, then closes the window
 * only if the save succeeded.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using Group = ELLADOR.Data.Table.GroupS;

namespace GroupS
{
    /// <summary>
    /// 分组编辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private Group group;

        /// <summary>
        /// 新增的分组, 取消时为null
        /// </summary>
        public Group NewGroupS { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            buttonOk.Click += (ss, ee) => Save();
        }

        /// <param name="obj">null 为新增</param>
        public void Init(Group.EnumFlag flag, Group obj)
        {
            group = obj ?? new Group(flag);
            textBoxName.Text = group.Name;
        }

        private void Save()
        {
            group.Name = textBoxName.Text;
            bool isNew = group.Id == -1;
            var result = isNew ? group.Insert() : group.Update();
            if (result != DataTableS.EnumDatabaseStatus.操作成功)
            {
                MessageWindow.Show(result.ToString());
                return;
            }
            // NewGroupS is left null after an update or a failed save, so the caller only sees a
            // group that was just inserted.
            if (isNew) NewGroupS = group;
            this.Close();
        }
    }
}
