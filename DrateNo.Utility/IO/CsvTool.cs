/*
 * Reads and writes CSV files as UTF-8. Import reads the whole file, Parse splits it into rows of
 * fields, and the first row gives the DataTable's column names. Export turns a DataTable or a grid
 * into rows of strings through TableTexts and GridTexts, which ExcelTool also uses, and Write
 * joins them with quoting. FileName must be set first; import returns null on an unset name, an
 * empty header or any error, which is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using DrateNo.Utility.UC;

namespace DrateNo.Utility.IO
{
    /// <summary>
    /// CSV 文件：首行为列名，含逗号、引号或换行的值加双引号
    /// </summary>
    public class CsvTool : IFileIO
    {
        private string fileName = null;

        public const string ExtName = ".csv";

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public DataTable ImportFileToDataTable()
        {
            if (string.IsNullOrEmpty(this.fileName))
                return null;
            try
            {
                List<List<string>> rows = Parse(File.ReadAllText(this.fileName, Encoding.UTF8));
                // An empty file, or a header of only empty names, yields no table.
                if (rows.Count == 0 || rows[0].All(string.IsNullOrEmpty))
                    return null;
                DataTable data = new DataTable();
                // Header texts become string columns; a repeated name makes Add throw, and the
                // catch returns null.
                foreach (string item in rows[0])
                    data.Columns.Add(item);
                foreach (List<string> row in rows.Skip(1))
                {
                    // A blank line parses as one empty field and is skipped.
                    if (row.Count == 1 && row[0].Length == 0) continue;
                    DataRow newRow = data.NewRow();
                    // A short row leaves its remaining columns empty; a row with more fields than
                    // the header throws, and the whole import returns null.
                    for (int i = 0; i < row.Count; i++)
                        newRow[i] = row[i];
                    data.Rows.Add(newRow);
                }
                return data;
            }
            catch (Exception ex)
            {
                ELLADOR.Data.ErrorS.WriteLogFile("ImportFileToDataTable\r\n" + ex.Message);
                return null;
            }
        }

        public void ExportData(DataTable dataTable)
        {
            Write(TableTexts(dataTable));
        }

        public void ExportDataGridToFile(DataGridExt grid)
        {
            Write(GridTexts(grid));
        }

        /// <summary>
        /// 数据表的列名与各行的值（以文本表示）
        /// </summary>
        internal static List<string[]> TableTexts(DataTable dataTable)
        {
            // Convert.ToString turns null and DBNull into empty strings, so Write never receives
            // null.
            List<string[]> rows = new List<string[]> { dataTable.Columns.Cast<DataColumn>().Select(f => f.ColumnName).ToArray() };
            foreach (DataRow r in dataTable.Rows)
                rows.Add(r.ItemArray.Select(f => Convert.ToString(f)).ToArray());
            return rows;
        }

        /// <summary>
        /// 表格的列头与各单元格显示的文本（非文本单元格为空）
        /// </summary>
        internal static List<string[]> GridTexts(DataGridExt grid)
        {
            // Headers follow grid.Columns order, hidden columns included; a null header becomes
            // empty.
            int count = grid.Columns.Count;
            string[] header = new string[count];
            for (int j = 0; j < count; j++)
                header[j] = grid.Columns[j].Header == null ? "" : grid.Columns[j].Header.ToString();
            List<string[]> rows = new List<string[]> { header };
            for (int i = 0; i < grid.Items.Count; i++)
            {
                string[] row = new string[count];
                for (int j = 0; j < count; j++)
                {
                    // Only cells whose content is a TextBlock give text; any other cell exports as
                    // empty.
                    DataGridCell cel = grid.GetCell(i, j);
                    TextBlock tb = cel == null ? null : cel.Content as TextBlock;
                    row[j] = tb == null ? "" : tb.Text;
                }
                rows.Add(row);
            }
            return rows;
        }

        private void Write(List<string[]> rows)
        {
            StringBuilder sb = new StringBuilder();
            // A value with a comma, quote or line break is quoted and its quotes doubled, e.g.
            // a,"b" becomes "a,""b"""; each row ends with CRLF.
            foreach (string[] row in rows)
                sb.Append(string.Join(",", row.Select(f => f.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? f : "\"" + f.Replace("\"", "\"\"") + "\"")) + "\r\n");
            // Overwrites the file; Encoding.UTF8 writes a byte order mark first.
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Single pass with one flag for being inside quotes; outside quotes a comma ends a field
        /// and a line feed ends a row.
        /// </summary>
        private static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Inside quotes a doubled quote adds one quote and skips the second, a single
                // quote ends quoted mode, and commas and line breaks stay in the value. Outside, a
                // quote opens quoting even mid-field, so ab"c,d" reads as the single field abc,d.
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n')
                {
                    // Dropping a trailing carriage return makes CRLF and LF files parse alike.
                    row.Add(field.ToString().TrimEnd('\r'));
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(c);
            }
            // Keeps a last line that has no final line feed; text ending in a line feed adds no
            // extra row, and empty text gives no rows.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString().TrimEnd('\r'));
                rows.Add(row);
            }
            return rows;
        }
    }
}
