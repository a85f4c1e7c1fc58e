/*
 * Edits one CorS record in a window. The constructor fills the lookup controls and wires the Save
 * button. Init must run before the window is used, because it creates or loads the record and
 * copies its fields into the controls. Save copies the controls back into the record, inserts or
 * updates it, and closes the window only when the database reports success.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace CorS
{
    using CorS = ELLADOR.Data.Table.CorS;

    /// <summary>
    /// 客户、供应商与物流公司资料
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The record being edited. Only Init sets it, so Save depends on Init having run first.
        /// </summary>
        private CorS order;

        public MainWindow()
        {
            InitializeComponent();
            // The group picker is limited to the 客商分类 groups and the area picker to 区域 entries.
            uCGroupS1.Init(ELLADOR.Data.Table.GroupS.EnumFlag.客商分类);
            uCUniqueSArea.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.区域);
            // The check combo lists the 普通 UniqueS entries of kind 客户性质. It uses Id as both
            // selected and value member, so SelectedValue holds Ids, not names.
            checkComboBoxKeHuXingZhi.ItemsSource = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.客户性质, ELLADOR.Data.Table.UniqueS.EnumEnable.普通);
            checkComboBoxKeHuXingZhi.DisplayMemberPath = "Name";
            checkComboBoxKeHuXingZhi.SelectedMemberPath = "Id";
            checkComboBoxKeHuXingZhi.ValueMemberPath = "Id";
            buttonSave.Click += (ss, ee) => Save();
        }

        /// <summary>
        /// obj 为 null 时新建：isSupplier 为供应商，否则 isCustomer 为客户，都不是为物流公司
        /// </summary>
        public void Init(bool isCustomer, CorS obj, bool isSupplier = false)
        {
            // isSupplier takes priority over isCustomer. For example, Init(true, null, true)
            // creates a 供应商 and Init(false, null) creates a 物流公司. A passed obj keeps its own Flag.
            order = obj ?? new CorS() { Flag = isSupplier ? CorS.EnumFlag.供应商 : isCustomer ? CorS.EnumFlag.客户 : CorS.EnumFlag.物流公司 };
            // Any flag other than 供应商 or 物流公司 gives the title 客户.
            Title = order.Flag == CorS.EnumFlag.供应商 ? "供应商" : order.Flag == CorS.EnumFlag.物流公司 ? "物流公司" : "客户";
            textBoxCode.Text = order.Code;
            textBoxName.Text = order.Name;
            uCGroupS1.SelectedObjectId = order.GroupSId;
            textBoxTel.Text = order.Tel;
            textBoxAddress.Text = order.Address;
            uCUniqueSArea.SelectedObjectId = order.AreaSId;
            checkComboBoxKeHuXingZhi.SelectedValue = order.KeHuXingZhi;
            // The grid is bound straight to AllContact, so rows edited there change the record's
            // own list.
            dataGridContact.ItemsSource = order.AllContact;
            textBoxNote.Text = order.Note;
        }

        private void Save()
        {
            // Commits a row still being edited, so the last typed contact is in AllContact before
            // anything is saved.
            dataGridContact.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            order.Code = textBoxCode.Text;
            // Only Name is trimmed; Code and the other text fields are stored as typed.
            order.Name = textBoxName.Text.Trim();
            order.GroupSId = uCGroupS1.SelectedObjectId;
            order.Tel = textBoxTel.Text;
            order.Address = textBoxAddress.Text;
            order.AreaSId = uCUniqueSArea.SelectedObjectId;
            order.KeHuXingZhi = checkComboBoxKeHuXingZhi.SelectedValue;
            order.Note = textBoxNote.Text;

            // Update leaves the contacts alone; UpdateCorSInfo saves them.
            bool isNew = order.Id == -1;
            // Id -1 marks a record that has never been saved. For a new record, Insert's status
            // alone decides the outcome.
            var result = isNew ? order.Insert() : order.Update();
            if (result == DataTableS.EnumDatabaseStatus.操作成功 && !isNew) result = order.UpdateCorSInfo();
            // On failure the window stays open with the record's changed fields, and the status
            // name is shown.
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
