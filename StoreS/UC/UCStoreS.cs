/*
 * ComboBox that lists StoreS rows in the 未删除 state, showing Name, keyed by Id, and filtered by
 * ObjectType through the isShop argument. Each later selection of a row is forwarded as a StoreS
 * through SelectedObjectEvent. SelectedObjectId reads or sets the pick by Id, with -1 meaning
 * none. In the designer the list stays empty.
 */
using System.Windows.Controls;//ComboBox

using System.ComponentModel;//DesignerProperties
using ELLADOR.Data.Table;//StoreS

namespace StoreS.UC
{
	/// <summary>
	/// 仓库和连锁门店下拉选择控件
	/// </summary>
	public class UCStoreS : ComboBox
    {
        public UCStoreS()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            DisplayMemberPath = "Name";
            SelectedValuePath = "Id";
            SetItemSource();
            // The first row is selected before InitEvent attaches the handler, so this selection
            // raises no SelectedObjectEvent; callers read SelectedObject themselves.
            if (HasItems) SelectedIndex = 0;
        }

        private Selected selectedObjectEvent;
        private void InitEvent()
        {
            SelectionChanged += (ss, ee) =>
            {
                // A cleared selection is not forwarded, so subscribers only ever get a row.
                if (selectedObjectEvent != null && SelectedItem != null)
                    selectedObjectEvent((ELLADOR.Data.Table.StoreS)SelectedItem);
            };
        }

        /// <summary>
        /// 数据源
        /// </summary>
        private EnumType objectType = EnumType.仓库;
        public event Selected SelectedObjectEvent
        {
            add { selectedObjectEvent += value; }
            remove { selectedObjectEvent -= value; }
        }
        public delegate void Selected(ELLADOR.Data.Table.StoreS obj);//选中的对象发生变化

        public enum EnumType { 仓库,连锁门店,仓库和连锁门店 };
        public EnumType ObjectType
        {
            get { return objectType; }
            set
            {
                objectType = value;
                // Changing ObjectType reloads ItemsSource at once.
                SetItemSource();
            }
        }

        /// <summary>
        /// 设置或获取选中的项
        /// </summary>
        public ELLADOR.Data.Table.StoreS SelectedObject
        {
            get
            {
                if (SelectedItem == null) return null;
                return (ELLADOR.Data.Table.StoreS)SelectedItem; 
            }
            set { SelectedItem = value; }
        }
        /// <summary>
        /// 查询或设置选中的项的Id
        /// </summary>
        public long SelectedObjectId
        {
            get
            {
                if (SelectedObject == null) return -1;
                return SelectedObject.Id;
            }
            // The Id is matched through SelectedValuePath against each row's Id.
            set { SelectedValue = value; }
        }

        private void SetItemSource()
        {
            // 仓库和连锁门店 matches neither case, so GetList receives null for isShop.
            bool? isShop = null;
            switch (objectType)
            {
                case EnumType.仓库: isShop = false; break;
                case EnumType.连锁门店: isShop = true; break;
            }
            ItemsSource = ELLADOR.Data.Table.StoreS.GetList(isShop, ELLADOR.Data.Table.StoreS.EnumEnable.未删除);
        }
    }
}
