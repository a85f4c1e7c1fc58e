/*
 * Text box with a browse button for picking one CorS record, either by searching in the text box
 * or from the GetCorS dialog. Both paths store the record in selectedCorS and raise CorSChanged.
 * Setting SelectedObject or SelectedObjectId from code only updates the text and never raises the
 * event. Init must be called to give the search box its table and columns, and to set the customer
 * or supplier mode that the browse dialog uses.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrateNo.Utility.UC;
using ELLADOR.Data.Table;
using DrateNo.Utility;

namespace CorS
{
    using CorS = ELLADOR.Data.Table.CorS;

    /// <summary>
    /// UCCorSelect.xaml 的交互逻辑
    /// </summary>
    public partial class UCCorSelect : UserControl
    {
        #region 变量
        //供应商还是会员
        private bool isCustomer = true;
        private CorS selectedCorS = null;
        #endregion

        #region 委托
        public delegate void ChangedCorS(CorS corS);
        public event ChangedCorS CorSChanged;
        #endregion

        #region 属性
        public CorS SelectedObject
        {
            get { return this.selectedCorS; }
            set
            {
                this.selectedCorS = value;
                AfterSelectedCorS();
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
                // The id is resolved to a full record, which then goes through the SelectedObject
                // setter, so the text box follows it.
                SelectedObject = CorS.GetObject(value);
            }
        }
        #endregion

        #region 构造函数
        public UCCorSelect()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            InitEvent();
        }
        #endregion

        #region 公共函数
        //供应商还是客户
        public void Init(bool isCustomer)
        {
            this.isCustomer = isCustomer;
            // Searches match on name, phone and the two pinyin columns. Result rows carry Name and
            // Id, and TextBoxExtTextSelectedRow reads Id back.
            textBoxExtText.Init("CorS", new string[] { "Name", "Tel", "PinYinL", "PinYinS" }, new string[] { "Name", "Id" }, "Id");
            this.textBoxExtText.Focus();
        }
        #endregion

        #region 初始化
        private void InitEvent()
        {
            buttonBrowser.Click += (ss, ee) => ButtonClick(ee);
            textBoxExtText.SelectedRow += (ee) => TextBoxExtTextSelectedRow(ee);
            this.LostKeyboardFocus += (ss, ee) => TextBoxExtTextLostFocus();
        }
        #endregion

        #region 事件处理
        private void ButtonClick(RoutedEventArgs ee)
        {
            GetCorS cs = new GetCorS(isCustomer, false); //不允许输入
            // Places the dialog's top-left corner near the mouse pointer, mapped to screen
            // coordinates.
            Point position = this.PointToScreen(Mouse.GetPosition(ee.Source as FrameworkElement));
            cs.Left = position.X;
            cs.Top = position.Y;
            cs.ShowDialog();
            // Closing the dialog without a pick leaves the current record and text untouched and
            // raises no event.
            if (cs.Selected != null)
            {
                this.selectedCorS = cs.Selected;
                AfterSelectedCorS();
                if (CorSChanged != null) CorSChanged(this.selectedCorS);
            }
        }
        private void TextBoxExtTextSelectedRow(DataRow row)
        {
            // The row must hold an Id of type long, from which the full record is loaded. The text
            // is not rewritten here.
            this.selectedCorS = CorS.GetObject((long)row["Id"]);
            if (CorSChanged != null) CorSChanged(this.selectedCorS);
        }
        //支持手动输入
        private void TextBoxExtTextLostFocus()
        {
            // When focus leaves the control, text without a selected record is wiped, and an
            // emptied text box clears the selection. Neither case raises CorSChanged.
            if (this.selectedCorS == null) textBoxExtText.Text = string.Empty;
            else if (string.IsNullOrEmpty(textBoxExtText.Text)) this.selectedCorS = null;
        }
        #endregion

        #region 函数
        //选择客户/或清除客户后
        private void AfterSelectedCorS()
        {
            if (this.selectedCorS == null) textBoxExtText.Text = string.Empty;
            else
            {
                textBoxExtText.Text = this.selectedCorS.Name;
                this.textBoxExtText.Focus();

            }
        }
        #endregion
    }
}
