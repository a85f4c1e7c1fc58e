/*
 * Shows a dialog that lists customer or supplier entries and lets the user pick one. The
 * constructor builds a group tree and wires events. Clicking a tree node or pressing Enter in the
 * search box fills the grid through TextBoxSearch, filtered by the type given at construction.
 * Double-clicking a row stores it and closes the window, so the caller reads Selected after the
 * dialog returns; it stays null if the window closes any other way.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ELLADOR.Data.Table;
using Group = ELLADOR.Data.Table.GroupS;
using GroupUtil = GroupS.GroupSUtility;

namespace CorS
{
	/// <summary>
	/// GetCorS.xaml 的互動邏輯
	/// </summary>
	public partial class GetCorS : Window
	{
		private bool? isCustomerS = true;
		private ELLADOR.Data.Table.CorS selectedCorS = null;

		public GetCorS(bool? isCustomer, bool multiSelect)
		{
			InitializeComponent();
			isCustomerS = isCustomer;

			// multiSelect only toggles this control's visibility; Selected still returns one row.
			isSelected.Visibility = (multiSelect) ?
				System.Windows.Visibility.Visible :
				System.Windows.Visibility.Collapsed;

			InitVar();
			InitEvent();
		}

		private void InitVar()
		{
			InitGroup();

			textBox1.Focus();

			// A null type counts as customer when checking rights.
			var table = (isCustomerS ?? true) ? DrateNo.Utility.DataTableText.客户 : DrateNo.Utility.DataTableText.供应商;
			// New is enabled only for rights above ReadOnly.
			buttonNew.IsEnabled = (ELLADOR.Data.Table.UserS.LoginUser.GetAuthority(table) > ELLADOR.Data.Table.UserS.EnumAuthority.ReadOnly);
		}

		private void InitEvent()
		{
			// Row headers show 1-based numbers, so the first row shows 1.
			dataGridObject.LoadingRow += (ss, ee) => ee.Row.Header = ee.Row.GetIndex() + 1;

			checkBoxEnable.Click += (ss, ee) => { InitGroup(); };

			treeViewGroup.MouseLeftButtonUp += (ss, ee) => { SearchByGroup(); };
			textBox1.KeyDown += (ss, ee) => { SearchByEnter(ee); };

			dataGridObject.MouseDoubleClick += (ss, ee) => { DoubleClickSelectCorS(); };
			buttonNew.Click += (ss, ee) => { AddNewCorS(); };
		}

		#region event

		private void SearchByGroup()
		{
			if (treeViewGroup.SelectedItem == null) return;
			var selected = (GroupUtil.GroupSBinding)treeViewGroup.SelectedItem;

			// A group search ignores the typed text by passing an empty string.
			TextBoxSearch(string.Empty, selected.Id);
		}

		private void SearchByEnter(System.Windows.Input.KeyEventArgs ee)
		{
			// A text search ignores the tree selection by passing no group.
			if (ee.Key == System.Windows.Input.Key.Return) TextBoxSearch(textBox1.Text, null);
		}

		private void DoubleClickSelectCorS()
		{
			if (dataGridObject.SelectedItem == null) return;
			selectedCorS = dataGridObject.SelectedItem as ELLADOR.Data.Table.CorS;
			Close();
		}

		private void AddNewCorS()
		{
			var win = new MainWindow();

			// A null type opens the editor as customer; the third argument is true only when the
			// type is explicitly false.
			win.Init((isCustomerS.HasValue) ? isCustomerS.Value : true, null, isCustomerS == false);
			win.ShowDialog();
		}

		#endregion

		private void InitGroup()
		{
			// By default only groups with the 普通 state are listed; a null state lists all of them.
			Group.EnumEnable? enable = Group.EnumEnable.普通;
			if (checkBoxEnable.IsChecked.Value) enable = null;

			var allMenu = new List<GroupUtil.GroupSBinding>();
			var allGroup = Group.GetList(Group.EnumFlag.客商分类, enable);

			// Roots are groups whose GroupSId is -1, and FindGroup attaches their descendants. A
			// group whose parent was filtered out by state is not shown.
			foreach (var home in allGroup.Where(f => f.GroupSId == -1))
			{
				var parent = new GroupUtil.GroupSBinding()
				{
					Id = home.Id,
					Name = home.Name,
					GroupSId = home.GroupSId,
					GroupSBindings = new List<GroupUtil.GroupSBinding>()
				};

				allMenu.Add(parent);
				FindGroup(parent, allGroup);
			}

			treeViewGroup.ItemsSource = allMenu;
		}

		private void FindGroup(GroupUtil.GroupSBinding group, ObservableCollection<Group> allGroup)
		{
			// Each call rescans the whole list. Parent links must form a tree, because a cycle
			// would recurse until the stack overflows.
			var subGroup = allGroup.Where(f => f.GroupSId == group.Id);

			if (subGroup == null) return;
			foreach (var child in subGroup)
			{
				var newNode = new GroupUtil.GroupSBinding()
				{
					Id = child.Id,
					Name = child.Name,
					GroupSId = child.GroupSId,
					GroupSBindings = new List<GroupUtil.GroupSBinding>()
				};

				group.GroupSBindings.Add(newNode);
				FindGroup(newNode, allGroup);
			}
		}

		public ELLADOR.Data.Table.CorS Selected { get { return selectedCorS; } }

		private void TextBoxSearch(string searchText, long? groupSId)
		{
			var typeList = new List<ELLADOR.Data.Table.CorS.EnumFlag>();
			// A customer or supplier search also takes entries flagged 客户和供应商; with no type given,
			// no flag is passed.
			if (isCustomerS.HasValue == true)
			{
				if (isCustomerS.Value == true) typeList.Add(ELLADOR.Data.Table.CorS.EnumFlag.客户); else typeList.Add(ELLADOR.Data.Table.CorS.EnumFlag.供应商);
				typeList.Add(ELLADOR.Data.Table.CorS.EnumFlag.客户和供应商);
			}
			// Only entries in the 作用中 state are returned.
			dataGridObject.ItemsSource = ELLADOR.Data.Table.CorS.GetList(searchText, groupSId, ELLADOR.Data.Table.CorS.EnumEnable.作用中, typeList.ToArray());
			// The box is cleared after every search, so the typed text is not kept.
			textBox1.Clear();
		}
	}
}
