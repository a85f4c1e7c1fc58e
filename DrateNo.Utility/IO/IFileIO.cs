using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility.Configuration;
using System.Data;

namespace DrateNo.Utility.IO
{
    /// <summary>
    /// 文件IO接口
    /// </summary>
    public interface IFileIO
    {
        /// <summary>
        /// 文件名
        /// </summary>
        string FileName { get; set; }
        /// <summary>
        /// 读入文件
        /// </summary>
        /// <returns></returns>
        DataTable ImportFileToDataTable();
        /// <summary>
        /// 导出数据
        /// </summary>
        void ExportData(DataTable dataTable);
        /// <summary>
        /// Takes the grid itself rather than a DataTable, so callers need not copy its contents
        /// first.
        /// </summary>
        void ExportDataGridToFile(UC.DataGridExt grid);
    }
}
