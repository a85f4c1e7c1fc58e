/*
 * Code-behind for a WPF window that edits buildings (HouseS) and the rooms on their floors
 * (RoomS). After construction, Init loads the buildings, fills the pick lists, wires the events
 * and shows the current building in the form; Init(RoomS) then opens one room. The edited records
 * live in orderHouseS and orderRoomS. InitHouse and InitRoom copy a record into the controls,
 * SaveHouse and SaveRoom copy the controls back, and a record whose Id is -1 is inserted while any
 * other is updated. On the room tab, a tree of buildings and their floors chooses which rooms the
 * room grid lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace HouseS
{
    using ELLADOR.Data.Table;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Builds only the XAML tree; no data is loaded until Init is called.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // InitVar has to run first because it fills the building combo box that InitRoom
            // selects from. Init should run once per window, since each call to InitEvent attaches
            // another set of handlers.
            InitVar();
            InitEvent();
            InitHouse();
        }
        /// <summary>
        /// 初始化并在房间页编辑 room（菜单选中的房间，或按菜单的楼、层新建的房间）
        /// </summary>
        public void Init(RoomS room)
        {
            Init();
            // Switching to the room tab raises SelectionChanged, so ChangedTabItem builds the
            // building and floor tree from the list InitVar just loaded.
            tabControl1.SelectedItem = tabItemRoom;
            // The grid lists the non-deleted rooms that share the given room's building and floor.
            allRoomS = RoomS.GetList(room.HouseSId, room.FloorId, RoomS.EnumEnable.未删除);
            dataGridRoom.ItemsSource = allRoomS;
            orderRoomS = room;
            InitRoom();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void InitVar()
        {
            allHouseS = HouseS.GetList(HouseS.EnumEnable.未删除);
            dataGridHouse.ItemsSource = allHouseS;
            comboBoxHouse.ItemsSource = allHouseS;
            comboBoxHouse.DisplayMemberPath = "Name";
            comboBoxHouse.SelectedValuePath = "Id";
            // Both check lists use Id as their value path, so each list's SelectedValue is built
            // from the Ids of the checked items. InitRoom writes that value from the room and
            // SaveRoom reads it back.
            this.uCUniqueSRoomType.Init(UniqueS.EnumFlag.房间类型);
            this.checkListBoxRoomFixedCost.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.公寓固定费用, UniqueS.EnumEnable.普通);
            this.checkListBoxRoomFixedCost.DisplayMemberPath = "Name";
            this.checkListBoxRoomFixedCost.SelectedMemberPath = "Id";
            this.checkListBoxRoomFixedCost.ValueMemberPath = "Id";
            this.checkListBoxRoomOtherExpenses.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.公寓仪表费用, UniqueS.EnumEnable.普通);
            this.checkListBoxRoomOtherExpenses.DisplayMemberPath = "Name";
            this.checkListBoxRoomOtherExpenses.SelectedMemberPath = "Id";
            this.checkListBoxRoomOtherExpenses.ValueMemberPath = "Id";
        }
        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            // The handlers ignore their sender and event arguments and just call the matching
            // action.
            this.buttonHouseNew.Click += (ss, ee) => NewHouse();
            this.buttonHouseSave.Click += (ss, ee) => SaveHouse();
            this.buttonHouseZuoFei.Click += (ss, ee) => ZuoFeiHouse();
            this.dataGridHouse.MouseDoubleClick += (ss, ee) => EditHouse();
            // SelectionChanged of the combo boxes and grids inside bubbles up here; only the tab
            // control's own change rebuilds the tree.
            this.tabControl1.SelectionChanged += (ss, ee) => { if (ee.OriginalSource == tabControl1) ChangedTabItem(); };
            // The rooms are reloaded on every left mouse release over the tree, even when the same
            // node is clicked again.
            this.treeViewLeftMenu.MouseLeftButtonUp += (ss, ee) => ChangedFloor();
            this.comboBoxHouse.SelectionChanged += (ss, ee) => ChangedHouse();
            this.buttonRoomNew.Click += (ss, ee) => NewRoom();
            this.buttonRoomSave.Click += (ss, ee) => SaveRoom();
            this.buttonRoomZuoFei.Click += (ss, ee) => ZuoFeiRoom();
            this.dataGridRoom.MouseDoubleClick += (ss, ee) => EditRoom();
        }
        /// <summary>
        /// 初始化房屋
        /// </summary>
        private void InitHouse()
        {
            this.textBoxHouseName.Text = orderHouseS.Name;
            this.textBoxHouseNote.Text = orderHouseS.Note;
            this.textBoxHouseAddress.Text = orderHouseS.Address;
            this.textBoxHouseContact.Text = orderHouseS.Contact;
            this.textBoxHouseTel.Text = orderHouseS.Tel;
            // The cast to int is needed because the up-down control holds an int? value.
            this.integerUpDownHouseFloor.Value = (int)orderHouseS.Floor;
            this.checkBoxLift.IsChecked = orderHouseS.Lift;
            this.datePickerHouseDateTime.SelectedDate = orderHouseS.OrderDateTime;
        }
        /// <summary>
        /// 编辑房屋
        /// </summary>
        private void EditHouse()
        {
            // The form is bound to the object held in allHouseS itself, so a later save writes
            // into the row the grid already shows.
            HouseS houseS = this.dataGridHouse.SelectedItem as HouseS;
            if (houseS == null)
                return;
            this.orderHouseS = houseS;
            InitHouse();
        }
        /// <summary>
        /// 新建房屋
        /// </summary>
        private void NewHouse()
        {
            // The form is cleared by binding a fresh record. SaveHouse inserts it only if its Id
            // is -1.
            this.orderHouseS = new HouseS();
            InitHouse();
        }
        /// <summary>
        /// 保存房屋
        /// </summary>
        private void SaveHouse()
        {
            var status = DataTableS.EnumDatabaseStatus.存在关联的引用;
            if (this.orderHouseS == null)
                return;
            this.orderHouseS.Name = this.textBoxHouseName.Text;
            this.orderHouseS.Note = this.textBoxHouseNote.Text;
            this.orderHouseS.Address = this.textBoxHouseAddress.Text;
            this.orderHouseS.Contact = this.textBoxHouseContact.Text;
            this.orderHouseS.Tel = this.textBoxHouseTel.Text;
            // The up-down control, the check box and the date picker must hold values, because
            // .Value on an empty nullable throws InvalidOperationException.
            this.orderHouseS.Floor = this.integerUpDownHouseFloor.Value.Value;
            this.orderHouseS.Lift = this.checkBoxLift.IsChecked.Value;
            this.orderHouseS.OrderDateTime = this.datePickerHouseDateTime.SelectedDate.Value;
            // An Id of -1 marks an unsaved record. It joins allHouseS only after a successful
            // Insert, and because that collection feeds both the grid and the combo box, both show
            // it at once.
            if (this.orderHouseS.Id == -1)
            {
                status = this.orderHouseS.Insert();
                if (status == DataTableS.EnumDatabaseStatus.操作成功)
                    this.allHouseS.Add(this.orderHouseS);
            }
            else
                status = this.orderHouseS.Update();
            DrateNo.Utility.MessageWindow.Show(status.ToString());
        }
        /// <summary>
        /// 作废房屋
        /// </summary>
        private void ZuoFeiHouse()
        {
            // The status returned by ZuoFei is shown, and then the form is reset to a blank
            // record.
            DrateNo.Utility.MessageWindow.Show(this.orderHouseS.ZuoFei().ToString());
            this.orderHouseS = new HouseS();
            InitHouse();
        }
        #region tabControl表单切换
        /// <summary>
        /// 切换表单层次
        /// </summary>
        private void ChangedTabItem()
        {
            if (tabControl1.SelectedItem == tabItemRoom)
            {
                // The tree is rebuilt from allHouseS each time the room tab is selected, so
                // buildings added on the building tab appear. A building with Floor 3 gets the
                // child nodes 第1层, 第2层 and 第3层 with FloorId 1, 2 and 3. The building node keeps
                // the default FloorId.
                var tempClasses = new List<TempClass>();
                foreach (var item in this.allHouseS)
                {
                    var tempClass = new TempClass();
                    tempClass.Name = item.Name;
                    tempClass.HouseSId = item.Id;
                    for (int i = 1; i <= item.Floor; i++)
                    {
                        TempClass floorTempClass = new TempClass();
                        floorTempClass.Name = "第" + i + "层";
                        floorTempClass.HouseSId = item.Id;
                        // ChangedFloor passes it to RoomS.GetList as the floor.
                        floorTempClass.FloorId = i;
                        tempClass.SubItems.Add(floorTempClass);
                    }
                    tempClasses.Add(tempClass);
                }
                this.treeViewLeftMenu.ItemsSource = tempClasses;
            }
        }
        /// <summary>
        /// 选择楼层
        /// </summary>
        private void ChangedFloor()
        {
            // Nothing happens when the click selected no node.
            if (this.treeViewLeftMenu.SelectedItems.Count == 0)
                return;

            TempClass tempclass = treeViewLeftMenu.SelectedItems[0] as TempClass;
            // The first selected node may be a building or a floor. The pair HouseSId and FloorId
            // selects which rooms are listed.
            this.allRoomS = RoomS.GetList(tempclass.HouseSId, tempclass.FloorId, RoomS.EnumEnable.未删除);
            // A null result is replaced with an empty collection, so the grid and the Add in
            // SaveRoom still have a list to work on.
            if (allRoomS == null)
                allRoomS = new ObservableCollection<RoomS>();
            this.dataGridRoom.ItemsSource = allRoomS;
        }
        #endregion
        /// <summary>
        /// 切换公寓结构
        /// </summary>
        private void ChangedHouse()
        {
            HouseS houseS = this.comboBoxHouse.SelectedItem as HouseS;
            if (houseS == null)
                return;
            // The floor list is rebuilt so that index i-1 stands for floor i. SaveRoom reverses
            // this with SelectedIndex + 1.
            this.comboBoxFloor.Items.Clear();
            for (int i = 1; i <= houseS.Floor; i++)
                this.comboBoxFloor.Items.Add("第" + i + "层");
        }
        #region 房间
        /// <summary>
        /// 初始化房间
        /// </summary>
        private void InitRoom()
        {
            // Setting SelectedValue raises SelectionChanged, which runs ChangedHouse and refills
            // comboBoxFloor before the floor check below. If the building does not change, no
            // event fires and the floor list stays as it was.
            this.comboBoxHouse.SelectedValue = this.orderRoomS.HouseSId;
            // With 5 floors listed and FloorId 3, SelectedIndex becomes 2. A FloorId of 0 or less
            // leaves the floor selection untouched, and a FloorId above the count only shows the
            // warning.
            if (comboBoxFloor.Items.Count >= this.orderRoomS.FloorId)
            {
                if (this.orderRoomS.FloorId > 0)
                    comboBoxFloor.SelectedIndex = (int)this.orderRoomS.FloorId-1;
            }
            else
                DrateNo.Utility.MessageWindow.Show("楼层数量异常");
            this.textBoxRoomName.Text = this.orderRoomS.Name;
            this.uCUniqueSRoomType.SelectedObjectId = this.orderRoomS.RoomTypeId;
            this.comboBoxRoomDirection.Text = this.orderRoomS.Direction;
            this.doubleUpDownRoomArea.Value = this.orderRoomS.RoomArea;
            this.textBoxRoomNote.Text = this.orderRoomS.Note;
            this.checkBoxRoomBalcony.IsChecked = this.orderRoomS.HaveBalcony;
            this.checkBoxRoomKitchen.IsChecked = this.orderRoomS.HaveKitchen;
            this.checkBoxRoomToilet.IsChecked = this.orderRoomS.HaveToilet;
            this.checkListBoxRoomFixedCost.SelectedValue =this.orderRoomS.FixedCost;
            this.checkListBoxRoomOtherExpenses.SelectedValue = this.orderRoomS.OtherExpenses;
            this.textBoxOtherDevice.Text = this.orderRoomS.OtherDevice;
        }
        /// <summary>
        /// 编辑房间
        /// </summary>
        private void EditRoom()
        {
            RoomS roomS = this.dataGridRoom.SelectedItem as RoomS;
            if (roomS == null)
                return;
            this.orderRoomS = roomS;
            InitRoom();
        }
        /// <summary>
        /// 新建房间
        /// </summary>
        private void NewRoom()
        {
            this.orderRoomS = new RoomS();
            InitRoom();
        }
        /// <summary>
        /// 保存房间
        /// </summary>
        private void SaveRoom()
        {
            var status = DataTableS.EnumDatabaseStatus.存在关联的引用;
            if (this.orderRoomS == null)
                return;
            // The building and the floor are overwritten only when a choice is made, so otherwise
            // the room keeps its earlier values.
            if (comboBoxHouse.SelectedItem != null)
                this.orderRoomS.HouseSId = (long)comboBoxHouse.SelectedValue;
            if (comboBoxFloor.SelectedItem != null)
                this.orderRoomS.FloorId = comboBoxFloor.SelectedIndex + 1;
            this.orderRoomS.Name = this.textBoxRoomName.Text;
            this.orderRoomS.RoomTypeId = this.uCUniqueSRoomType.SelectedObjectId;
            this.orderRoomS.Direction = this.comboBoxRoomDirection.Text;
            this.orderRoomS.RoomArea = this.doubleUpDownRoomArea.Value.Value;
            this.orderRoomS.Note = this.textBoxRoomNote.Text;
            this.orderRoomS.HaveBalcony = this.checkBoxRoomBalcony.IsChecked.Value;
            this.orderRoomS.HaveKitchen = this.checkBoxRoomKitchen.IsChecked.Value;
            this.orderRoomS.HaveToilet = this.checkBoxRoomToilet.IsChecked.Value;
            this.orderRoomS.FixedCost = this.checkListBoxRoomFixedCost.SelectedValue;
            this.orderRoomS.OtherExpenses = this.checkListBoxRoomOtherExpenses.SelectedValue;
            this.orderRoomS.OtherDevice = this.textBoxOtherDevice.Text;
            // A new room is inserted and then appended to whichever list the room grid shows at
            // that moment; an existing room is updated in place.
            if (this.orderRoomS.Id == -1)
            {
                status = this.orderRoomS.Insert();
                if (status == DataTableS.EnumDatabaseStatus.操作成功)
                    this.allRoomS.Add(this.orderRoomS);
            }
            else
                status = this.orderRoomS.Update();
            DrateNo.Utility.MessageWindow.Show(status.ToString());
        }
        /// <summary>
        /// 作废房间
        /// </summary>
        private void ZuoFeiRoom()
        {
            // The status returned by ZuoFei is shown, and then the room form is reset to a blank
            // record.
            DrateNo.Utility.MessageWindow.Show(this.orderRoomS.ZuoFei().ToString());
            this.orderRoomS = new RoomS();
            InitRoom();
        }
        #endregion
        #endregion
        #region 储存变量
        /// <summary>
        /// This stays null until InitVar runs, and ChangedTabItem and SaveHouse depend on it being
        /// loaded.
        /// </summary>
        private ObservableCollection<HouseS> allHouseS = null;
        /// <summary>
        /// These start as blank records so that InitHouse and InitRoom have something to show
        /// before the user picks a row.
        /// </summary>
        private HouseS orderHouseS = new HouseS();
        /// <summary>
        /// This starts empty so that a room saved before any floor is chosen can still be added.
        /// </summary>
        private ObservableCollection<RoomS> allRoomS = new ObservableCollection<RoomS>();
        private RoomS orderRoomS = new RoomS();
        #endregion
    }
}
