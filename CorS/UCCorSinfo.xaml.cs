/*
 * Panel that shows and edits one CorS record's contacts, address, phone, area and customer nature,
 * with an embedded UCCorSelect for picking the record. A pick in the child control, or a set of
 * SelectedObject, fills every field through SelectedCorS. Only a pick in the child raises this
 * control's CorSChanged. UpdateCorS copies the fields back onto the record, either adding a new
 * contact or editing the chosen one, and then shows the result of UpdateCorSInfo. Init must run to
 * set customer or supplier mode, which drives both the child's search and whether the update
 * button is enabled.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ELLADOR.Data.Table;
using ELLADOR.Data;
using UniqueS.UC;
using Xceed.Wpf.Toolkit;
using DrateNo.Utility;

namespace CorS
{
    using CorS = ELLADOR.Data.Table.CorS;

    /// <summary>
    /// UCCorSinfo.xaml 的交互逻辑
    /// </summary>
    public partial class UCCorSinfo : UserControl
    {
        #region 变量
        /// <summary>
        /// Stays false until Init runs.
        /// </summary>
        private bool isCustomer = false;
        private CorS selectedCorS = null;
        #endregion

        #region 委托
        public delegate void ChangedCorS(CorS css);
        public event ChangedCorS CorSChanged;
        #endregion

        #region 属性
        public bool ShowCorSelect
        {
            get { return corSelect1.IsEnabled; }
            set { corSelect1.IsEnabled = value; }
        }
        public CorS SelectedObject
        {
            get { return this.selectedCorS; }
            set
            {
                this.selectedCorS = value;
                // The child's setter only updates its text and raises no event, so this does not
                // loop back into SelectCorS.
                corSelect1.SelectedObject = this.selectedCorS;
                SelectedCorS();
            }
        }
        public long SelectedObjectId
        {
            get
            {
                if (this.selectedCorS == null) return -1;
                else return selectedCorS.Id;
            }
            set
            {
                SelectedObject = CorS.GetObject(value);
            }
        }
        /// <summary>
        /// Write-only. It must be set to true before a record is selected for SelectedCorS to look
        /// up the current WeiBaoS entry.
        /// </summary>
        private bool showWeiBao = false;
        public bool ShowWeiBao
        {
            set { showWeiBao = value; }
        }
        public string Contact
        {
            get { return comboBoxContact.Text; }
            set { comboBoxContact.Text = value; }
        }
        public string Phone
        {
            get { return textBoxCustomerSPhone.Text; }
            set { textBoxCustomerSPhone.Text = value; }
        }
        #endregion

		#region 构造函数
        public UCCorSinfo()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            InitVar();
            InitEvent();
        }
		#endregion

		#region 公开函数
        public void Init(bool isCustomer)
        {
            this.isCustomer = isCustomer;
            corSelect1.Init(isCustomer);
            // The button is enabled only when the logged-in user's authority on the customer or
            // supplier table is above ReadOnly.
            buttonUpdateCorS.IsEnabled = UserS.LoginUser.GetAuthority(isCustomer ? DataTableText.客户 : DataTableText.供应商) > UserS.EnumAuthority.ReadOnly;
        }
        #endregion

		#region 初始化
        private void InitVar()
        {
            uCUniqueSArea.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.区域);
            // SelectedCorS and UpdateCorS write and read this list's SelectedValue as the record's
            // KeHuXingZhi.
            checkComboBoxKeHuXingZhi.ItemsSource = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.客户性质, ELLADOR.Data.Table.UniqueS.EnumEnable.普通);
            checkComboBoxKeHuXingZhi.DisplayMemberPath = "Name";
            checkComboBoxKeHuXingZhi.SelectedMemberPath = "Id";
            checkComboBoxKeHuXingZhi.ValueMemberPath = "Id";
            // Runs from the constructor with the default kind; Init checks again once the kind is known.
            buttonUpdateCorS.IsEnabled = UserS.LoginUser.GetAuthority(isCustomer ? DataTableText.客户 : DataTableText.供应商) > UserS.EnumAuthority.ReadOnly;
        }
        private void InitEvent()
        {
            corSelect1.CorSChanged += (CorS ee) => SelectCorS(ee);
            comboBoxContact.SelectionChanged += (ss, ee) => SelectContact();
            buttonUpdateCorS.Click += (ss, ee) => UpdateCorS();
        }
        #endregion

		#region 事件处理
        private void SelectCorS(CorS ee)
        {
            this.selectedCorS = ee;
            SelectedCorS();
            if (CorSChanged != null) CorSChanged(ee);
        }
        private void SelectContact()
        {
            var obj = comboBoxContact.SelectedItem as UserS;
            if (obj != null) textBoxCustomerSPhone.Text = obj.Phone;
        }
        #endregion

		#region 函数
        private void SelectedCorS()
        {
            // A null record leaves every field showing the previous record's values.
            if (this.selectedCorS == null) return;

            comboBoxContact.ItemsSource = this.selectedCorS.AllContact;
            comboBoxContact.DisplayMemberPath = "Name";
            // Selecting the first contact fires SelectContact, which copies that contact's phone
            // into the phone box.
            if (comboBoxContact.HasItems) comboBoxContact.SelectedIndex = 0;
            textBoxCustomerSAddress.Text = this.selectedCorS.Address;
            textBoxCustomerSTel.Text = this.selectedCorS.Tel;
            uCUniqueSArea.SelectedObjectId = this.selectedCorS.AreaSId;
            checkComboBoxKeHuXingZhi.SelectedValue = this.selectedCorS.KeHuXingZhi;

            // When showWeiBao is false, the WeiBao panel keeps whatever visibility it already had.
            if (!showWeiBao) return;
            WeiBaoS weibao = WeiBaoS.IsWeiBaoNow(selectedCorS.Id);
            if (weibao == null) uCweiBao1.Visibility = System.Windows.Visibility.Collapsed;
            else
            {
                uCweiBao1.Visibility = System.Windows.Visibility.Visible;
                uCweiBao1.SetDate(weibao.StartDateTime, weibao.EndDateTime, weibao._UniqueSName);
            }

        }
        private void UpdateCorS()
        {
            if (this.selectedCorS == null) return;

            // The name comes from the child control's search text, so a name typed over the picked
            // one is saved.
            this.selectedCorS.Name = corSelect1.textBoxExtText.Text;
            this.selectedCorS.Tel = textBoxCustomerSTel.Text;
            this.selectedCorS.Address = textBoxCustomerSAddress.Text;
            this.selectedCorS.AreaSId = uCUniqueSArea.SelectedObjectId;
            this.selectedCorS.KeHuXingZhi = checkComboBoxKeHuXingZhi.SelectedValue;
            // If SelectedValue is not a UserS, for instance because a name was typed in, the typed
            // name and phone are added as a new contact. Otherwise the chosen contact is edited in
            // place.
            var contact = comboBoxContact.SelectedValue as UserS;
            if (contact == null)
                this.selectedCorS.AllContact.Add(new UserS() { Name = comboBoxContact.Text, Phone = textBoxCustomerSPhone.Text });
            else
            {
                contact.Name = comboBoxContact.Text;
                contact.Phone = textBoxCustomerSPhone.Text;
            }
            // The result of UpdateCorSInfo is shown as text, whatever its type.
            MessageWindow.Show(this.selectedCorS.UpdateCorSInfo().ToString());
        }
        #endregion
    }
}
