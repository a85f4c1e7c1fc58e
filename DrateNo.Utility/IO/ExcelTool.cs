/*
 * Reads and writes .xls workbooks with NPOI. Import takes the first sheet, uses its first row as
 * column names and formats every cell to text with DataFormatter. Export writes the same string
 * rows that CsvTool builds into a new single-sheet workbook. FileName must be set first; import
 * returns null on an unset name, a missing header row or any error, which is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DrateNo.Utility.UC;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace DrateNo.Utility.IO
{
    /// <summary>
    /// Excel (.xls) 文件：第一个工作表，首行为列名
    /// </summary>
    public class ExcelTool : IFileIO
    {
        private string fileName = null;

        public const string ExtName = ".xls";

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
                IWorkbook book;
                // FileShare.ReadWrite lets the file be read while another program still has it
                // open.
                using (FileStream fs = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    book = new HSSFWorkbook(fs);
                ISheet sheet = book.GetSheetAt(0);
                // The first used row is the header, even when rows above it are empty.
                IRow header = sheet.GetRow(sheet.FirstRowNum);
                if (header == null)
                    return null;
                DataTable data = new DataTable();
                DataFormatter formatter = new DataFormatter();
                // LastCellNum is one past the last cell index; a missing header cell gives an
                // empty name, and repeated names make the import fail with null.
                for (int j = 0; j < header.LastCellNum; j++)
                    data.Columns.Add(formatter.FormatCellValue(header.GetCell(j)));
                // Rows absent from the sheet are skipped, so gaps leave no empty rows.
                for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                {
                    IRow row = sheet.GetRow(i);
                    if (row == null) continue;
                    DataRow newRow = data.NewRow();
                    // Cells beyond the header's width are ignored, and missing cells become empty
                    // text.
                    for (int j = 0; j < data.Columns.Count; j++)
                        newRow[j] = formatter.FormatCellValue(row.GetCell(j));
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
            // Both exports reuse CsvTool's text rows, so the content matches a CSV export.
            Write(CsvTool.TableTexts(dataTable));
        }

        public void ExportDataGridToFile(DataGridExt grid)
        {
            Write(CsvTool.GridTexts(grid));
        }

        private void Write(List<string[]> rows)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            for (int i = 0; i < rows.Count; i++)
            {
                IRow row = sheet.CreateRow(i);
                // Every value is written as a text cell, numbers included.
                for (int j = 0; j < rows[i].Length; j++)
                    row.CreateCell(j).SetCellValue(rows[i][j]);
            }
            // FileMode.Create replaces an existing file.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                book.Write(fs);
        }
    }
}
