/*
 * Modal member lookup. The caller runs Init, the user types a search term, and the matching
 * members fill the list. Picking a member shows its name, card number, validity dates and
 * remaining points. The chosen member stays in selectedCorS and is read back through
 * SelectedObject or SelectedObjectId after the window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DrateNo.Utility;
using ELLADOR.Data.Table;
namespace CorS
{
    using CorS = ELLADOR.Data.Table.CorS;

    /// <summary>
    /// GetVip.xaml 的交互逻辑
    /// </summary>
    public partial class GetVip : Window
    {
        #region 变量
        private CorS selectedCorS = null;
        #endregion

        #region 属性
        public CorS SelectedObject
        {
            get { return this.selectedCorS; }
        }
        public long SelectedObjectId
        {
            get
            {
                // -1 means no member has been chosen.
                if (selectedCorS == null) return -1;
                else return selectedCorS.Id;
            }
        }
        #endregion

        #region 构造函数
        public GetVip()
        {
            this.InitializeComponent();
        }
        #endregion

        #region 公开函数
        /// <summary>
        /// Init must run after construction. Until then, the search and OK buttons have no
        /// handlers.
        /// </summary>
        public void Init()
        {
            InitVar();
            InitEvent();
        }
        #endregion

        #region 初始化
        private void InitVar()
        {
            textBoxSearchText.Focus();
            listBoxSearchResult.DisplayMemberPath = "Name";
        }
        private void InitEvent()
        {
            buttonSearch.Click += (ss, ee) => SearchVip();
            listBoxSearchResult.SelectionChanged += (ss, ee) => ChangedVip();
            // OK only closes the window, so whichever member is selected at that moment is the
            // result.
            buttonOK.Click += (ss, ee) => Close();
        }
        #endregion

        #region 事件处理
        private void SearchVip()
        {
            // An empty search box does nothing, so the list and the current selection stay as they
            // are.
            if (string.IsNullOrEmpty(textBoxSearchText.Text)) return;

            listBoxSearchResult.ItemsSource = CorS.GetVipList(textBoxSearchText.Text, false);
            // When there is exactly one match it is selected at once, which runs ChangedVip. When
            // there are no matches a message is shown. In every case the box is then cleared for
            // the next search.
            if (listBoxSearchResult.Items.Count == 1) listBoxSearchResult.SelectedIndex = 0;
            else if (listBoxSearchResult.Items.Count == 0) MessageWindow.Show("会员不存在");

            textBoxSearchText.Clear();
            textBoxSearchText.Focus();
        }
        private void ChangedVip()
        {
            // Replacing ItemsSource can clear the selection. A null item blanks all three labels
            // and makes SelectedObjectId return -1.
            selectedCorS = listBoxSearchResult.SelectedItem as CorS;
            if (selectedCorS == null)
            {
                label1.Content = string.Empty;
                label2.Content = string.Empty;
                label3.Content = string.Empty;
            }
            else
            {
                label1.Content = selectedCorS.Name + " / " + selectedCorS._VipUniqueSName + "(" + selectedCorS.VipNO + ")";
                label2.Content = "有效期:" + selectedCorS.VipDateStart.ToShortDateString() + " 到 " + selectedCorS.VipDateEnd.ToShortDateString();
                label3.Content = "剩余积分:" + selectedCorS.VipRemainIntegral;
            }
        }
        #endregion
    }
}
