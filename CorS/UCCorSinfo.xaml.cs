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
        private CorS CorS = null;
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
        /// <summary>
        /// Setting this refreshes the fields and corSelect1 without raising CorSChanged. Only a
        /// pick made inside corSelect1 raises it.
        /// </summary>
        public CorS SelectedObject
        {
            get { return this.CorS; }
            set
            {
                this.CorS = value;
                corSelect1.SelectedObject = this.CorS;
                SelectedCorS();
            }
        }
        /// <summary>
        /// Returns -1 when nothing is selected.
        /// </summary>
        public long SelectedObjectId
        {
            get
            {
                if (this.CorS == null) return -1;
                else return CorS.Id;
            }
            set
            {
                SelectedObject = CorS.GetObject(value);
            }
        }
        /// <summary>
        /// Read only by SelectedCorS, so set it before choosing an object. While it is false, no
        /// contract lookup is made.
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
            buttonUpdateCorS.IsEnabled = UserS.LoginUser.GetAuthority(isCustomer ? DataTableText.客户 : DataTableText.供应商) > UserS.EnumAuthority.ReadOnly;
        }
        #endregion

		#region 初始化
        private void InitVar()
        {
            uCUniqueSArea.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.区域);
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
        /// <summary>
        /// Fields are refreshed before CorSChanged fires, so handlers see the new values.
        /// </summary>
        private void SelectCorS(CorS ee)
        {
            this.CorS = ee;
            SelectedCorS();
            if (CorSChanged != null) CorSChanged(ee);
        }
        private void SelectContact()
        {
            // Typed text is not a UserS item, so the phone box keeps its current text.
            var obj = comboBoxContact.SelectedItem as UserS;
            if (obj != null) textBoxCustomerSPhone.Text = obj.Phone;
        }
        #endregion

		#region 函数
        private void SelectedCorS()
        {
            // A null selection leaves the previous values in the controls.
            if (this.CorS == null) return;

            comboBoxContact.ItemsSource = this.CorS.AllContact;
            comboBoxContact.DisplayMemberPath = "Name";
            // Selecting the first contact also fills the phone box through SelectionChanged.
            if (comboBoxContact.HasItems) comboBoxContact.SelectedIndex = 0;
            textBoxCustomerSAddress.Text = this.CorS.Address;
            textBoxCustomerSTel.Text = this.CorS.Tel;
            uCUniqueSArea.SelectedObjectId = this.CorS.AreaSId;
            checkComboBoxKeHuXingZhi.SelectedValue = this.CorS.KeHuXingZhi;

            // When this is off, the contract panel keeps whatever visibility it had.
            if (!showWeiBao) return;
            WeiBaoS weibao = WeiBaoS.IsWeiBaoNow(CorS.Id);
            if (weibao == null) uCweiBao1.Visibility = System.Windows.Visibility.Collapsed;
            else
            {
                uCweiBao1.Visibility = System.Windows.Visibility.Visible;
                uCweiBao1.SetDate(weibao.StartDateTime, weibao.EndDateTime, weibao._UniqueSName);
            }

        }
        private void UpdateCorS()
        {
            if (this.CorS == null) return;

            this.CorS.Name = corSelect1.textBoxExtText.Text;
            this.CorS.Tel = textBoxCustomerSTel.Text;
            this.CorS.Address = textBoxCustomerSAddress.Text;
            this.CorS.AreaSId = uCUniqueSArea.SelectedObjectId;
            this.CorS.KeHuXingZhi = checkComboBoxKeHuXingZhi.SelectedValue;
            // With no SelectedValuePath, SelectedValue is the selected item. A typed name that
            // matches no item is added as a new contact; otherwise the chosen contact is edited in
            // place.
            var contact = comboBoxContact.SelectedValue as UserS;
            if (contact == null)
                this.CorS.AllContact.Add(new UserS() { Name = comboBoxContact.Text, Phone = textBoxCustomerSPhone.Text });
            else
            {
                contact.Name = comboBoxContact.Text;
                contact.Phone = textBoxCustomerSPhone.Text;
            }
            // Shows the result of the update as text.
            MessageWindow.Show(this.CorS.UpdateCorSInfo().ToString());
        }
        #endregion
    }
}
