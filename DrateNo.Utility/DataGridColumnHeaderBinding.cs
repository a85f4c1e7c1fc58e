using System;
namespace DrateNo.Utility
{
    /// <summary>
    /// 数据格列参数 -- （字段名，绑定显示名，列宽，索引，样式）
    /// </summary>
    public class DataGridColumnHeaderBinding
    {
        /// <summary>
        /// 前端列显示控件类型
        /// </summary>
        public string ColumnType
        {
            get { return columnType; }
            set { columnType = value; }
        }
        /// <summary>
        /// Defaults to empty, so ColumnType is never null unless a caller assigns null.
        /// </summary>
        private string columnType = string.Empty;
        /// <summary>
        /// 检索数据
        /// </summary>
        public bool CanSearch
        {
            get { return canSearch; }
            set { canSearch = value; }
        }
        /// <summary>
        /// Searching is off unless a caller turns it on.
        /// </summary>
        private bool canSearch = false;
        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }
        /// <summary>
        /// Columns start read-only; a caller must set false to allow editing.
        /// </summary>
        private bool isReadOnly = true;
        /// <summary>
        /// DataGrid绑定项的Binding属性 ，物理表中的字段名
        /// </summary>
        public string BindingName { get; set; }
        /// <summary>
        /// Content的Binding属性
        /// </summary>
        public string ContentBindingName { get; set; }
        /// <summary>
        /// 样式显示名称 居左 居右 居中
        /// </summary>
        public string StyleKey
        {
            get { return styleKey; }
            set { styleKey = value; }
        }
        /// <summary>
        /// Defaults to the centred key; the summary lists the left and right alternatives.
        /// </summary>
        private string styleKey = "居中";
        /// <summary>
        /// 绑定显示名称 [订单编号]
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// 列宽 double
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// 索引 int
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        ///字段是否可见 true
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        /// <summary>
        /// Columns are shown unless a caller hides them.
        /// </summary>
        private bool visible = true;
    }
}
