/*
 * Reads comma-separated text into a DataTable, and writes a DataTable or a grid's cell text back
 * out, always to the path in FileName, which must be set before any call. Fields are split and
 * joined on bare commas with no quoting, so a value that contains a comma moves every later field
 * of its row one column to the right.
 */
using DrateNo.Utility.IO;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using DrateNo.Utility.UC;
using System;
using System.Windows.Controls;

namespace DrateNo.Utility.IO
{
    public class TxtTool : IFileIO
    {
        private string fileName = null;

        public const string ExtName = ".txt";

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        /// <summary>
        /// The first line supplies the column names, and each later line becomes one row. Reading
        /// stops at end of file or at the first empty line. Returns null when the file name is
        /// unset, when the first line is empty, or when any exception occurs, for example a row
        /// with more fields than columns or a repeated column name. A row with fewer fields leaves
        /// its remaining cells DBNull.
        /// </summary>
        public DataTable ImportFileToDataTable()
        {
            if (string.IsNullOrEmpty(this.fileName))
                return null;

            DataTable data = new DataTable();

            try
            {
                StreamReader sr = new StreamReader(this.fileName, Encoding.UTF8);

                string str = sr.ReadLine();
                if (string.IsNullOrEmpty(str))
                    return null;

                string[] array = str.Split(',');
                foreach (string item in array)
                {
                    DataColumn column = new DataColumn(item);
                    data.Columns.Add(column);
                }

                str = sr.ReadLine();
                while (!string.IsNullOrEmpty(str))
                {
                    DataRow newRow = data.NewRow();
                    array = str.Split(',');
                    for (int i = 0; i < array.Length; i++)
                        newRow[i] = array[i];
                    data.Rows.Add(newRow);
                    str = sr.ReadLine();
                }

                sr.Close();

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        public void ExportData(DataTable dataTable)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataColumn c in dataTable.Columns)
                sb.Append(c.ColumnName + ",");
            // Strips the comma after the last header, so "Id,Name," becomes "Id,Name".
            sb.Remove(sb.Length - 1, 1).Append("\r\n");
            foreach (DataRow r in dataTable.Rows)
                sb.Append(string.Join(",", r.ItemArray) + "\r\n");
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        public void ExportDataGridToFile(DataGridExt grid)
        {
            StringBuilder stringExports = new StringBuilder();
            
            int count = grid.Columns.Count;
            for (int j = 0; j < count; j++)
            {
                // A column with a null header still gets an empty field, which keeps header and
                // cell positions aligned.
                stringExports.Append((grid.Columns[j].Header == null ? "" : grid.Columns[j].Header.ToString()) + ",");
            }
            stringExports.Remove(stringExports.Length - 1, 1);
            stringExports.Append("\r\n");

            for (int i = 0; i < grid.Items.Count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    DataGridCell cel = grid.GetCell(i, j);
                    if (cel == null)
                    {
                        continue;
                    }
                    TextBlock tb = cel.Content as TextBlock;
                    // Cell content that is not a TextBlock writes an empty field. Both branches
                    // end in a comma so that the Remove after the inner loop can strip the last
                    // one.
                    stringExports.Append(tb == null ? "," : tb.Text + ",");
                }
                stringExports.Remove(stringExports.Length - 1, 1);
                stringExports.Append("\r\n");
            }
            File.WriteAllText(fileName, stringExports.ToString(), Encoding.UTF8);
        }

    }
}
