/*
 * Provides search-as-you-type input: a TextBox stacked over a ComboBox, both hosted as visual
 * children of a Canvas, with the drop-down listing matching database rows. Init builds a fixed
 * "select … from … where " prefix. Each user edit either starts keypressTimer, when DelayTime is
 * positive, or searches at once; the timer's handler marshals the search onto the UI thread. The
 * search runs a LIKE query over every search column once the text is long enough, wraps each row
 * in FormatDisplay and opens the drop-down. Picking an item writes its first column into the text
 * box and raises SelectedRow. The insertText flag keeps that write, and the Text setter, from
 * starting another search.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ELLADOR.Data;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 仿淘宝输入框
    /// </summary>
    public partial class TextBoxExt : Canvas
    {
        /// <summary>
        /// 触发查询单条行数据委托 FormatDisplay里面有一个DataRow
        /// </summary>
        public event Selected SelectedRow;
        public delegate void Selected(DataRow row);
        /// <summary>
        /// 过滤数据
        /// </summary>
        private ObservableCollection<DataRow> filterRows = new ObservableCollection<DataRow>();
        /// <summary>
        /// SQL查询语句
        /// </summary>
        private string sqlString = string.Empty;
        /// <summary>
        /// 搜索字段
        /// </summary>
        private string[] searchColumn = null;
        /// <summary>
        /// 显示字段
        /// </summary>
        private string[] displayColumn = null;
        /// <summary>
        /// 格式：where 列 like '%内容%'
        /// </summary>
        private string sql = string.Empty;
        /// <summary>
        /// 显示内容
        /// </summary>
        private ObservableCollection<FormatDisplay> allRow = new ObservableCollection<FormatDisplay>();
        /// <summary>
        /// 是否显示下拉列表
        /// </summary>
        private bool showList = true;

        private VisualCollection controls;
        private TextBox textBox;
        private ComboBox comboBox;
        private System.Timers.Timer keypressTimer;
        private bool insertText;
        /// <summary>
        /// 输入停止多少毫秒后发送一次查询
        /// </summary>
        private int delayTime;
        /// <summary>
        /// 输入文本长度达到该值则查询数据库
        /// </summary>
        private int searchThreshold;

        public TextBoxExt()
        {
            // The two controls are kept here rather than in Children, and GetVisualChild and
            // VisualChildrenCount expose them to WPF.
            controls = new VisualCollection(this);

            InitializeComponent();

            InitUI();
            InitVar();
        }
        private void InitUI()
        {
            comboBox = new ComboBox();
            // Not synchronized, so a new result list selects nothing until the user picks a row.
            comboBox.IsSynchronizedWithCurrentItem = false;
            comboBox.IsTabStop = false;
            comboBox.SelectionChanged += new SelectionChangedEventHandler(comboBox_SelectionChanged);
            comboBox.MinWidth = 10;

            textBox = new TextBox();
            textBox.MinWidth = 10;
            textBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            textBox.VerticalContentAlignment = VerticalAlignment.Center;

            // The combo box is added first and the text box second, so the text box is drawn over
            // it while the combo's drop-down popup can still open.
            controls.Add(comboBox);
            controls.Add(textBox);
        }
        private void InitVar()
        {
            // In the designer the timer and settings are skipped, so delayTime stays 0 and edits
            // would search immediately instead of using the timer.
            if (DesignerProperties.GetIsInDesignMode(this)) //如果在设计模式下
                return;

            keypressTimer = new System.Timers.Timer();
            keypressTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            searchThreshold = DrateNoConfig.AppConfig.SearchThreshold;
            delayTime = DrateNoConfig.AppConfig.DelayTime;
        }
        /// <summary>
        /// TextBox文本属性
        /// </summary>
        public string Text
        {
            get { return textBox.Text; }
            // Marks the change as programmatic so that textBox_TextChanged skips one search.
            set { insertText = true; textBox.Text = value; }
        }
        /// <summary>
        /// 是否显示下拉列表
        /// </summary>
        public bool ShowList
        {
            get { return showList; }
            set { showList = value; }
        }
        public void Init(string tableName, string[] searchColumn, string[] displayColumn, string selectColumn)
        {
            Debug.Assert(!string.IsNullOrEmpty(tableName));
            Debug.Assert(displayColumn != null);
            Debug.Assert(searchColumn != null);
            this.searchColumn = searchColumn;
            this.displayColumn = displayColumn;
            comboBox.DisplayMemberPath = "DisplayText";
            // With display columns code and name and table goods, this yields "select code,name
            // from goods where ", because the trailing comma is removed after the loop.
            StringBuilder sb = new StringBuilder("select ");
            foreach (string item in displayColumn)
            {
                sb.Append(item + ",");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append(" from " + tableName + " where ");
            //格式：select 列名1，列名2,列名3 from table where  列名 
            sqlString = sb.ToString();
        }
        /// <summary>
        /// 下拉列表框选择触发事件
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection, which replacing the item list can do, raises this with no
            // item; that case is ignored.
            if (null == comboBox.SelectedItem)
                return;
            // Set before writing the text so the write does not start a new search and reopen the
            // list.
            insertText = true;
            FormatDisplay format = comboBox.SelectedItem as FormatDisplay;
            textBox.Text = format.FirstText;
            if (SelectedRow != null)
            {
                //触发事件
                SelectedRow(format.Row);
            }
        }
        ///<summary>
        /// 文本改变触发查询方法搜索类型符合条件的数据放到下拉列表中
        ///</summary>
        private void TextChanged()
        {
            // With ShowList false, edits trigger no search at all.
            if (!showList)
            {

            }
            else
            {
                // Any exception from the query or from the list update is discarded, so a failed
                // search shows no error.
                try
                {
                    filterRows.Clear();// 清空数据

                    // searchThreshold comes from DrateNoConfig.AppConfig; shorter text closes the
                    // drop-down instead of querying.
                    if (textBox.Text.Length >= searchThreshold)
                    {
                        string condition = "(";
                        foreach (string col in searchColumn)
                        {
                            // For columns code and name and the text O'K, the condition becomes
                            // (code like '%O''K%' or name like '%O''K%' ). Doubling the quote
                            // keeps it inside the SQL literal, and Remove(Length - 3) drops the
                            // final "or ".
                            condition += col + " like '%" + this.Text.Replace("'", "''") + "%' or ";//模糊查询
                        }
                        condition = condition.Remove(condition.Length - 3);
                        condition += ")";
                        // The same collection instance is assigned to ItemsSource each time, so
                        // clearing and refilling it updates the list in place.
                        allRow.Clear();
                        foreach (DataRow row in SQLdata.GetDataRows(sqlString + condition))
                            allRow.Add(new FormatDisplay(displayColumn) { Row = row });
                        comboBox.ItemsSource = allRow;
                        // Opens the drop-down only when the query returned rows.
                        comboBox.IsDropDownOpen = comboBox.HasItems;
                    }
                    else
                    {
                        comboBox.IsDropDownOpen = false;
                    }
                }
                catch
                {
                }
            }

        }
        private delegate void TextChangedCallback();
        /// <summary>
        ///输入间隔记时器查询数据库
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Stopped first so that a pause in typing leads to one search instead of a repeating
            // timer.
            keypressTimer.Stop();
            //线程作用 Window程序的主线程是STA，也就是UI主线程。
            //由于timer.elapsed是多线程的，会遇到non-UI线程中不能访问UI对象的问题，采用BeginInvoke来解决该问题
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new TextChangedCallback(TextChanged));
        }
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (insertText)
            { insertText = false; }
            else
            {
                if (delayTime > 0)
                {
                    // Assigning Interval on a running timer restarts its countdown, so the query
                    // waits until typing pauses for delayTime milliseconds; e.g. with 300 and keys
                    // 100 ms apart, only the last key leads to a query.
                    keypressTimer.Interval = delayTime;
                    keypressTimer.Start();
                }
                else
                {
                    // With no delay configured, every user edit queries at once on the UI thread.
                    TextChanged(); //触发搜索
                }
            }
        }
        protected override System.Windows.Size ArrangeOverride(Size arrangeSize)
        {
            // Both children get the full size, so the text box exactly covers the combo box.
            textBox.Arrange(new Rect(arrangeSize));
            comboBox.Arrange(new Rect(arrangeSize));
            return base.ArrangeOverride(arrangeSize);
        }
        protected override Visual GetVisualChild(int index)
        {
            return controls[index];
        }
        protected override int VisualChildrenCount
        {
            get { return controls.Count; }
        }
        /// <summary>
        /// 格式化显示内容
        /// </summary>
        private class FormatDisplay
        {
            public FormatDisplay(string[] displayColumn)
            {
                this.displayColumn = displayColumn;
            }
            private string[] displayColumn = null;
            private DataRow row;
            public DataRow Row { get { return row; } set { row = value; } }
            public string FirstText
            {
                get
                {
                    // Column 0 is the first display column, because the query selects the columns
                    // in that order; a non-string value gives null.
                    if (Row == null)
                        return this.ToString();
                    else
                        return Row[0] as string;
                }
            }
            public string DisplayText
            {
                get
                {
                    if (displayColumn == null || Row == null)
                        return this.ToString();
                    StringBuilder sb = new StringBuilder();
                    foreach (string col in displayColumn)
                    {
                        // Puts a space after each display column, e.g. "A001 Apple "; non-string
                        // values add only the space.
                        sb.Append((Row[col] as string) + " ");
                    }
                    return sb.ToString();
                }
            }
        }
    }
}
