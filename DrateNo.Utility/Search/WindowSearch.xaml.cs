/*
 * Builds a WHERE clause from tokens the user appends: parentheses, field conditions, and and/or.
 * The tokens are kept in tclass and shown live in the list box. CheckFlag accepts or refuses each
 * token according to currentFlag, the kind of the last accepted token. Init must run first to
 * supply the menu binding and the field list. Search turns the tokens into a string through
 * FormatString, creates the table class by name, calls GetListByWhere, filters the rows by a Flag
 * or Enable property, stores them in Items and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CControl = System.Windows.Controls.Control;
using System.Text;
using System.Collections;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using ELLADOR.Data.Interface;
using System.Reflection;
using System.Collections.ObjectModel;
using DrateNo.Utility.Configuration;


namespace DrateNo.Utility.Search
{
    /// <summary>
    /// WindowSearch.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSearch : Window
    {
        public WindowSearch()
        {
            InitializeComponent();

            InitVar();
            InitEvent();
        }

        void InitVar()
        {
            // Bound to the token collection, so adds and removes show up in the list box at once.
            listBoxResult.ItemsSource = tclass;
            comboBoxField1.DisplayMemberPath = "Header";

            // These strings, spaces included, are matched exactly in FormatString's switch. A
            // change here needs the same change there, or the condition emits nothing.
            comboBoxTiaoJian.Items.Add(" 大于 ");
            comboBoxTiaoJian.Items.Add(" 大于等于 ");
            comboBoxTiaoJian.Items.Add(" 等于 ");
            comboBoxTiaoJian.Items.Add(" 小于 ");
            comboBoxTiaoJian.Items.Add(" 小于等于 ");

            comboBoxTiaoJian.Items.Add(" 包含 ");
            comboBoxTiaoJian.Items.Add(" 不包含 ");

            comboBoxTiaoJian.Items.Add(" 开头等于 ");
            comboBoxTiaoJian.Items.Add(" 开头不等于 ");

            comboBoxTiaoJian.Items.Add(" 结尾等于 ");
            comboBoxTiaoJian.Items.Add(" 结尾不等于 ");
        }

        void InitEvent()
        {
            buttonAdd.Click += (ss, ee) => AddItem();
            buttonDelete.Click += (ss, ee) => RemoveItem();
            buttonAnd.Click += (ss, ee) => AddAnd();
            buttonOr.Click += (ss, ee) => AddOr();
            buttonSearch.Click += (ss, ee) => Search();
            buttonKuoHaoL.Click += (ss, ee) => KuoHaoL();
            buttonKuoHaoR.Click += (ss, ee) => KuoHaoR();
        }

        public void Init(MenuItemBinding selectedMenu, Type tableType)
        {
            System.Diagnostics.Debug.Assert(selectedMenu != null);
            // The offered fields are the grid columns configured for the table whose TableText
            // matches the menu.
            UserUIparams uip = DrateNoConfig.UserConfig.DataGridBinding.Find(f => f.TableText == selectedMenu.TableText);
            System.Diagnostics.Debug.Assert(uip != null);

            this.tableType = tableType;
            Title = Title + " - " + selectedMenu.TableText;
            comboBoxField1.ItemsSource = uip.Items;
            this.selectedMenu = selectedMenu;
        }

        public IList Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Token grammar: an open parenthesis or a field is allowed at the start, after an open
        /// parenthesis, or after and/or. A close parenthesis or and/or is allowed after a field or
        /// a close parenthesis. Removal is allowed whenever the list has items. For example, field,
        /// and, field is accepted, but and at the start is refused. Parentheses are not counted
        /// here; FormatString balances them.
        /// </summary>
        bool CheckFlag(Flag flag)
        {
            bool bResult = false;

            switch (flag)
            {
                case Flag.左括号:
                    bResult = (currentFlag == Flag.左括号) || (currentFlag == Flag.条件符号) || currentFlag == Flag.无;
                    break;
                case Flag.右括号:
                    bResult = (currentFlag == Flag.右括号) || (currentFlag == Flag.栏目);
                    break;
                case Flag.条件符号:
                    bResult = (currentFlag == Flag.右括号) || (currentFlag == Flag.栏目);
                    break;
                case Flag.栏目:
                    bResult = (currentFlag == Flag.左括号) || (currentFlag == Flag.条件符号) || currentFlag == Flag.无;
                    break;
                case Flag.移除:
                    bResult = this.listBoxResult.HasItems;
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false);
                    break;
            }

            // Only an accepted token updates the state. For 移除, RemoveItem then resets it from the
            // new last token.
            if (bResult)
                currentFlag = flag;

            return bResult;
        }

        void KuoHaoL()
        {
            if (!CheckFlag(Flag.左括号)) return;

            // The full-width parenthesis is display text only; FormatString emits an ASCII one.
            tclass.Add(new TempClass() { TiaoJian = "（", _Flag = Flag.左括号 });
        }

        void KuoHaoR()
        {
            if (!CheckFlag(Flag.右括号)) return;

            tclass.Add(new TempClass() { TiaoJian = "）", _Flag = Flag.右括号 });
        }

        void AddItem()
        {
            if (comboBoxTiaoJian.SelectedItem == null) return;
            if (comboBoxField1.SelectedItem == null) return;
            // Checked after both selections, so a missing selection leaves currentFlag unchanged.
            if (!CheckFlag(Flag.栏目)) return;

            DataGridColumnHeaderBinding dgchb = (DataGridColumnHeaderBinding)comboBoxField1.SelectedItem;
            TempClass tc = new TempClass();
            tc.Name = dgchb.Header;
            tc.DataColumnName = dgchb.BindingName;
            tc.TiaoJian = comboBoxTiaoJian.Text;
            tc._Flag = Flag.栏目;
            // Quoted as an SQL string literal with single quotes doubled: O'Neil becomes
            // 'O''Neil', and empty text becomes ''. All operators, including > and <, therefore
            // compare against a string literal.
            tc.SearchValue = string.IsNullOrEmpty(comboBoxValue.Text) ? "''" : "'" + comboBoxValue.Text.Replace("'", "''") + "'";
            tclass.Add(tc);
        }

        void RemoveItem()
        {
            if (!CheckFlag(Flag.移除)) return;

            // The grammar resumes from whatever token is now last, or from the empty state.
            tclass.RemoveAt(tclass.Count - 1);

            if (listBoxResult.HasItems)
                currentFlag = tclass.LastOrDefault()._Flag;
            else
                currentFlag = Flag.无;
        }

        void AddAnd()
        {
            if (!CheckFlag(Flag.条件符号)) return;
            // TiaoJian is the display text and SearchValue is the SQL keyword that FormatString
            // emits.
            tclass.Add(new TempClass() { TiaoJian = "并且", SearchValue = "and", _Flag = Flag.条件符号 });
        }

        void AddOr()
        {
            if (!CheckFlag(Flag.条件符号)) return;
            tclass.Add(new TempClass() { TiaoJian = "或者", SearchValue = "or", _Flag = Flag.条件符号 });
        }

        void Search()
        {
            Assembly asm = typeof(ISearch).Assembly;
            ISearch searchObj = null;
            try
            {
                // The table class is found by name as "ELLADOR.Data.Table." plus TableName in
                // ELLADOR.Data.dll; a type that does not implement ISearch yields null.
                searchObj = asm.CreateInstance("ELLADOR.Data.Table." + selectedMenu.TableName) as ISearch;
                // A table class that does not implement ISearch sets Items to null, and the window
                // still closes.
                if (searchObj == null)
                {
                    MessageWindow.Show("当前内容不支持高级查询.");
                    Items = null;
                }
                else
                {
                    IList ilist = searchObj.GetListByWhere(FormatString());
                    // An empty result returns before Close: the window stays open and Items keeps
                    // its previous value.
                    if (ilist == null || ilist.Count == 0) return;

                    List<object> lResult = new List<object>();
                    // The filter property is looked up on the first row's type and then read from
                    // every row.
                    Type t = ilist[0].GetType();

                    #region
                    // Enable is tried only when there is no Flag property. If neither exists,
                    // nothing is added and Items becomes an empty list.
                    PropertyInfo flagInfo = t.GetProperty("Flag");
                    if (flagInfo != null)
                        AddObjectCheckFlagOrEnable(flagInfo, ilist, lResult);
                    else
                    {
                        flagInfo = t.GetProperty("Enable");
                        AddObjectCheckFlagOrEnable(flagInfo, ilist, lResult);
                    }
                    #endregion

                    Items = lResult;
                }
            }
            catch
            {
                // Any exception from creation, the query or the filter ends here, and the window
                // then closes with Items unchanged.
                MessageWindow.Show(selectedMenu.TableText + " 构造函数异常");
            }

            Close();
        }

        /// <summary>
        /// If the property's type has an enum member named like the menu's TableText, only rows
        /// whose value has that name are kept. Otherwise all rows are kept. Enum.GetNames throws
        /// for a type that is not an enum, and Search's catch handles that.
        /// </summary>
        void AddObjectCheckFlagOrEnable(PropertyInfo info, IList rows, List<object> result)
        {
            if (info == null)
                return;

            if (Enum.GetNames(info.PropertyType).Contains(selectedMenu.TableText.ToString()))
            {
                foreach (object o in rows)
                    if (info.GetValue(o, null).ToString() == selectedMenu.TableText.ToString())
                        result.Add(o);
            }
            else
            {
                foreach (object o in rows)
                    result.Add(o);
            }
        }


        /// <summary>
        /// First drops trailing tokens that cannot end an expression, meaning and/or or an open
        /// parenthesis, from tclass itself, so the list box shrinks too. An empty list returns an
        /// empty string with no where. A list emptied by the trimming returns just " where ".
        /// </summary>
        string FormatString()
        {
            TempClass tc = tclass.LastOrDefault();
            if (tc == null) return string.Empty;

            Flag lastFlag = tc._Flag;
            while (lastFlag != Flag.栏目 && lastFlag != Flag.右括号)
            {
                tclass.RemoveAt(tclass.Count - 1);
                if (listBoxResult.HasItems)
                    lastFlag = tclass.LastOrDefault()._Flag;
                else
                {
                    break;
                }
            }

            StringBuilder sb = new StringBuilder();
            // Each field token becomes a column, an operator and its quoted value, and the
            // parentheses and and/or are emitted in order.
            for (int i = 0; i < tclass.Count; i++)
            {
                TempClass t = tclass[i];
                switch (t._Flag)
                {
                    case Flag.左括号:
                        sb.Append("( ");
                        break;
                    case Flag.右括号:
                        sb.Append(") ");
                        break;
                    case Flag.条件符号:
                        sb.Append(" " + t.SearchValue + " ");
                        break;
                    case Flag.栏目:
                        switch (t.TiaoJian)
                        {
                            case " 大于 ":
                                sb.Append(FormatSql(t) + " > " + t.SearchValue);
                                break;
                            case " 大于等于 ":
                                sb.Append(FormatSql(t) + " >= " + t.SearchValue);
                                break;
                            case " 等于 ":
                                sb.Append(FormatSql(t) + " = " + t.SearchValue);
                                break;
                            case " 小于 ":
                                sb.Append(FormatSql(t) + " < " + t.SearchValue);
                                break;
                            case " 小于等于 ":
                                sb.Append(FormatSql(t) + " <= " + t.SearchValue);
                                break;
                            case " 包含 ":
                                // Both inserts use the original length. For 'abc' (length 5),
                                // Insert(1) gives '%abc and Insert(5) then gives '%abc%'.
                                sb.Append(FormatSql(t) + " like " + t.SearchValue.Insert(1, "%").Insert(t.SearchValue.Length, "%"));
                                break;
                            case " 不包含 ":
                                sb.Append(FormatSql(t) + " not like " + t.SearchValue.Insert(1, "%").Insert(t.SearchValue.Length, "%"));
                                break;
                            case " 开头等于 ":
                                // Inserts before the closing quote: 'abc' becomes 'abc%'.
                                sb.Append(FormatSql(t) + " like " + t.SearchValue.Insert(t.SearchValue.Length - 1, "%"));
                                break;
                            case " 开头不等于 ":
                                sb.Append(FormatSql(t) + " not like " + t.SearchValue.Insert(t.SearchValue.Length - 1, "%"));
                                break;
                            case " 结尾等于 ":
                                // Inserts after the opening quote: 'abc' becomes '%abc'.
                                sb.Append(FormatSql(t) + " like " + t.SearchValue.Insert(1, "%"));
                                break;
                            case " 结尾不等于 ":
                                sb.Append(FormatSql(t) + " not like " + t.SearchValue.Insert(1, "%"));
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        System.Diagnostics.Debug.Assert(false);
                        break;
                }
            }

            // Missing closes are appended at the end, and extra closes get opens prepended. For
            // example, "( a = '1'" gains one ")".
            int openCount = tclass.Count(l => l._Flag == Flag.左括号);
            int closeCount = tclass.Count(r => r._Flag == Flag.右括号);
            if (openCount > closeCount)
            {
                for (int i = 0; i < openCount - closeCount; i++)
                    sb.Append(")");
            }
            else if (openCount < closeCount)
            {
                for (int i = 0; i < closeCount - openCount; i++)
                    sb.Insert(0, "(");
            }

            // Inserted last, so any prepended parentheses follow " where ".
            sb.Insert(0, " where ");

            return sb.ToString();
        }

        /// <summary>
        /// Column names starting with an underscore are used bare. Others are qualified with the
        /// table name, so TableName T and Price give T.Price.
        /// </summary>
        string FormatSql(TempClass tc)
        {
            if (tc.DataColumnName.StartsWith("_"))
                return tc.DataColumnName;
            else
                return selectedMenu.TableName + "." + tc.DataColumnName;
        }


        #region Var
        /// <summary>
        /// Token kinds. 无 marks an empty list, and 移除 is only ever passed to CheckFlag.
        /// </summary>
        protected internal enum Flag
        {
            无,
            左括号,
            右括号,
            条件符号,
            栏目,
            移除,
        }

        /// <summary>
        /// One token. Name is the column header, DataColumnName the column, TiaoJian the operator
        /// or display text, and SearchValue the quoted literal or and/or. ToString gives the list
        /// box text.
        /// </summary>
        protected internal class TempClass
        {
            string name;
            string dataColumnName;
            Flag flag;
            string tiaoJian;
            string searchValue;
            protected internal string Name
            {
                get { return name; }
                set { name = value; }
            }
            protected internal string DataColumnName
            {
                get { return dataColumnName; }
                set { dataColumnName = value; }
            }
            protected internal Flag _Flag
            {
                get { return flag; }
                set { flag = value; }
            }
            protected internal string TiaoJian
            {
                get { return tiaoJian; }
                set { tiaoJian = value; }
            }
            protected internal string SearchValue
            {
                get { return searchValue; }
                set { searchValue = value; }
            }
            public override string ToString()
            {
                return Name + " " + TiaoJian + " " + SearchValue;
            }
        }

        /// <summary>
        /// Result rows read by the caller after Search closes the window.
        /// </summary>
        IList items;

        ObservableCollection<TempClass> tclass = new ObservableCollection<TempClass>();
        Flag currentFlag = Flag.无;
        MenuItemBinding selectedMenu = null;
        Type tableType = null;
        #endregion
    }
}
