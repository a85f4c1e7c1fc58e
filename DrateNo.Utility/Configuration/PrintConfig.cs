/*
 * Serializable print settings kept in the application configuration. PrintConfig names one table
 * text and the field names to print for it, and PrinterCountConfig holds a copy count per printer
 * name.
 */
using System;
using System.Collections.Generic;

namespace DrateNo.Utility.Configuration
{
    /// <summary>
    /// 单据/列表的打印设置，按 TableText 保存在 AppConfig.PrintConfigItems
    /// </summary>
    [Serializable]
    public class PrintConfig
    {
        /// <summary>
        /// Starts empty rather than null; PrintForm matches it against DataTableText names.
        /// </summary>
        private string tableText = string.Empty;
        /// <summary>
        /// 对应的 DataTableText 名称
        /// </summary>
        public string TableText
        {
            get { return tableText; }
            set { tableText = value; }
        }

        private List<string> columns = new List<string>();
        /// <summary>
        /// 打印的项目（字段名），为空时打印全部
        /// </summary>
        public List<string> Columns
        {
            get { return columns; }
            // A null assignment becomes an empty list, so callers use Contains without a null
            // check; an empty list means every column prints.
            set { columns = value ?? new List<string>(); }
        }
    }

    /// <summary>
    /// 打印机的打印份数
    /// </summary>
    [Serializable]
    public class PrinterCountConfig
    {
        private string printerName = string.Empty;
        public string PrinterName
        {
            get { return printerName; }
            set { printerName = value; }
        }

        /// <summary>
        /// Defaults to one copy.
        /// </summary>
        private int printCount = 1;
        public int PrintCount
        {
            get { return printCount; }
            set { printCount = value; }
        }
    }
}
