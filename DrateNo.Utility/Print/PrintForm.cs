/*
 * Prints records, grids and data sets as a WPF FlowDocument through the system print dialog. The
 * ShowPrint variants differ only in how they get DataTables. GetDataTable reads an object and its
 * list properties by reflection, GridTable reads a grid's visible bound columns, and a DataSet is
 * used as is. Title turns the template path into the heading. Columns are chosen first from the
 * user's list settings when tables are built, then from the saved PrintConfig when printing. The
 * object's own one-row table prints as caption and value lines, every other table as a bordered
 * grid with a bold header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.UC;

namespace DrateNo.Utility.Print
{
    /// <summary>
    /// 打印单据、表格与数据集：生成 FlowDocument，经系统打印对话框打印。
    /// 模板名（如 售后\售后派单.frx）给出打印标题。
    /// </summary>
    public static class PrintForm
    {
        /// <summary>GetDataTable 生成的对象字段表（单行），打印成“名称：值”</summary>
        private const string FieldsTable = "Fields";

        /// <summary>
        /// A null record prints nothing; the tables come from the record and its lists, with
        /// columns from the list settings of tableText.
        /// </summary>
        public static void ShowPrint(object order, DataTableText tableText, string frxTemplate)
        {
            if (order == null) return;
            Print(Title(frxTemplate, tableText), tableText, GetDataTable(order, tableText));
        }

        public static void ShowPrint(DataGridExt grid, DataTableText tableText, string frxTemplate)
        {
            if (grid == null) return;
            Print(Title(frxTemplate, tableText), tableText, GridTable(grid));
        }

        public static void ShowPrint(DataSet dataSet, DataTableText tableText, string frxTemplate)
        {
            // Every table of the set is printed in order under the table text's print settings.
            Print(Title(frxTemplate, tableText), tableText, dataSet.Tables.Cast<DataTable>().ToArray());
        }

        public static void ShowPrintList(DataGridExt grid)
        {
            if (grid == null) return;
            // A grid without settings prints under the Null table text, with that name as title.
            DataTableText tableText = grid.UserParams == null ? DataTableText.Null : grid.UserParams.TableText;
            Print(tableText.ToString(), tableText, GridTable(grid));
        }

        /// <summary>
        /// 对象转为表：[0] 为对象自身（一行），其后每个非空列表属性一张表。给出列表 tableText 时，对象取该列表显示的列，
        /// 商品行取单据窗口商品列表（LinesTableText）显示的列，列头为标题；没有列设置时取全部简单属性
        /// </summary>
        public static DataTable[] GetDataTable(object obj, DataTableText tableText = DataTableText.Null)
        {
            List<DataTable> result = new List<DataTable>();
            // The object's row uses the visible columns of tableText; the flag set next lets Print
            // lay it out as fields.
            DataTable fields = RowsToTable(obj.GetType().Name, obj.GetType(), new object[] { obj }, ShownColumns(tableText));
            fields.ExtendedProperties[FieldsTable] = true;
            result.Add(fields);
            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                // Indexers, strings (which are enumerable) and non-enumerable properties are
                // skipped; any other enumerable property, such as a list of lines, becomes a
                // table.
                if (pi.GetIndexParameters().Length > 0 || pi.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(pi.PropertyType)) continue;
                IEnumerable list;
                // A getter that throws skips that property rather than the whole printout.
                try { list = pi.GetValue(obj, null) as IEnumerable; } catch { continue; }
                object[] items = list == null ? new object[0] : list.Cast<object>().Where(f => f != null).ToArray();
                // Null items are dropped, and the first item's type decides the fall-back columns;
                // every list uses the same line-editor settings. E.g. a record with three lines
                // gives two tables: one record row and three line rows.
                if (items.Length > 0) result.Add(RowsToTable(pi.Name, items[0].GetType(), items, ShownColumns(LinesTableText(tableText))));
            }
            return result.ToArray();
        }

        /// <summary>
        /// 单据列表所对应的单据窗口商品列表；没有这样的商品列表时为 Null
        /// </summary>
        public static DataTableText LinesTableText(DataTableText tableText)
        {
            switch (tableText)
            {
                case DataTableText.采购订单:
                case DataTableText.PurchaseOrderSFromOrderS:
                case DataTableText.PurchaseOrderS:
                    return DataTableText.采购单据商品编辑;
                case DataTableText.销售订单:
                case DataTableText.SalesOrderListS:
                case DataTableText.SalesOrderS:
                case DataTableText.SalesOrderSForCreate:
                    return DataTableText.销售单据商品编辑;
                case DataTableText.仓库单据入库单:
                case DataTableText.仓库单据出库单:
                case DataTableText.非采购入库单:
                case DataTableText.非销售出库单:
                    return DataTableText.仓库单据商品编辑;
                case DataTableText.调拨单:
                    return DataTableText.仓库调拨单商品编辑;
                case DataTableText.库存调价单:
                    return DataTableText.库存调价单商品编辑;
                // Other table texts have no line editor, so their lists print all simple
                // properties.
                default:
                    return DataTableText.Null;
            }
        }

        /// <summary>
        /// 列表设置中可见的列，按显示顺序；没有列设置时为 null
        /// </summary>
        private static List<DataGridColumnHeaderBinding> ShownColumns(DataTableText tableText)
        {
            // A Null table text, or no loaded user settings, means no column list.
            if (tableText == DataTableText.Null || DrateNoConfig.UserConfig == null) return null;
            // Only visible columns, in their saved display order.
            List<DataGridColumnHeaderBinding> cols = DrateNoConfig.UserConfig.GetUserUIparams(tableText).Items.Where(f => f.Visible).OrderBy(f => f.Index).ToList();
            // An empty selection also returns null, so RowsToTable falls back to all simple
            // properties instead of printing no columns.
            return cols.Count == 0 ? null : cols;
        }

        /// <summary>
        /// 给出列时按列取值（列名为绑定名，标题为列头），否则取全部简单属性
        /// </summary>
        private static DataTable RowsToTable(string name, Type type, object[] items, List<DataGridColumnHeaderBinding> columns)
        {
            DataTable dt = new DataTable(name);
            // Fall-back columns are every non-indexed property of a simple type, named and
            // captioned by the property name.
            if (columns == null)
                columns = type.GetProperties().Where(f => f.GetIndexParameters().Length == 0 && IsSimple(f.PropertyType))
                    .Select(f => new DataGridColumnHeaderBinding { BindingName = f.Name, Header = f.Name }).ToList();
            // A binding name listed twice gets one column; all columns hold strings, named by the
            // binding path, which may be dotted.
            foreach (DataGridColumnHeaderBinding c in columns)
                if (!dt.Columns.Contains(c.BindingName))
                    dt.Columns.Add(c.BindingName, typeof(string)).Caption = c.Header;
            foreach (object item in items)
            {
                DataRow row = dt.NewRow();
                foreach (DataColumn c in dt.Columns)
                {
                    // A value whose getter throws leaves the cell empty instead of failing the
                    // row.
                    try { row[c] = Convert.ToString(GetValue(item, c.ColumnName)); } catch { }
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static bool IsSimple(Type t)
        {
            // Unwrapping Nullable makes int? or DateTime? count as simple.
            t = Nullable.GetUnderlyingType(t) ?? t;
            // Types such as Guid or TimeSpan, and any class other than string, are not simple and
            // are left out.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
        }

        /// <summary>
        /// 表格的可见列（按显示顺序）与各行的值
        /// </summary>
        public static DataTable GridTable(DataGridExt grid)
        {
            DataTable dt = new DataTable("TableList");
            List<string> paths = new List<string>();
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                // Walking by display index keeps the user's column order.
                DataGridColumn c = grid.ColumnFromDisplayIndex(i);
                if (c.Visibility != Visibility.Visible) continue;
                // A hyperlink column prints its displayed content binding rather than its link;
                // template columns and a MultiBinding give null and are skipped.
                Binding b = (c is DataGridHyperlinkColumn ? ((DataGridHyperlinkColumn)c).ContentBinding : c is DataGridBoundColumn ? ((DataGridBoundColumn)c).Binding : null) as Binding;
                // Columns without a path, or whose path is already present, are skipped.
                if (b == null || b.Path == null || dt.Columns.Contains(b.Path.Path)) continue;
                dt.Columns.Add(b.Path.Path, typeof(string)).Caption = Convert.ToString(c.Header);
                paths.Add(b.Path.Path);
            }
            foreach (object item in grid.Items)
            {
                // The blank new-item row of an editable grid is not printed.
                if (item == CollectionView.NewItemPlaceholder) continue;
                DataRow row = dt.NewRow();
                foreach (string p in paths)
                    row[p] = Convert.ToString(GetValue(item, p));
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static object GetValue(object item, string path)
        {
            // Each dotted step is resolved in turn, on a DataRowView by column name and otherwise
            // by public property; e.g. "CorS.Name" reads item.CorS, then its Name.
            foreach (string name in path.Split('.'))
            {
                // A null step or an unknown name yields null, printed as empty text, rather than
                // an exception.
                if (item == null) return null;
                DataRowView drv = item as DataRowView;
                if (drv != null) { item = drv.Row.Table.Columns.Contains(name) ? drv[name] : null; continue; }
                PropertyInfo pi = item.GetType().GetProperty(name);
                item = pi == null ? null : pi.GetValue(item, null);
            }
            return item;
        }

        private static string Title(string frxTemplate, DataTableText tableText)
        {
            if (string.IsNullOrEmpty(frxTemplate)) return tableText.ToString();
            // E.g. 售后\售后派单.frx gives 售后派单: the text after the last slash or backslash, minus the
            // extension; a name without a dot, or one starting with it, is kept whole.
            string name = frxTemplate.Substring(frxTemplate.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        private static void Print(string title, DataTableText tableText, params DataTable[] tables)
        {
            // Print settings are matched by the table text's name; with none, every column prints.
            Configuration.PrintConfig config = DrateNoConfig.AppConfig.PrintConfigItems.FirstOrDefault(f => f.TableText == tableText.ToString());
            FlowDocument doc = new FlowDocument { FontSize = 12 };
            doc.Blocks.Add(new Paragraph(new Run(title)) { FontSize = 18, FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Center });
            foreach (DataTable dt in tables)
            {
                // Selected names narrow a table only when it has at least one of them; e.g.
                // ticking only record fields leaves the line table printing all its columns.
                List<DataColumn> cols = dt.Columns.Cast<DataColumn>().ToList();
                // 设置了打印项目的表只打印所选的项目
                if (config != null && cols.Any(f => config.Columns.Contains(f.ColumnName)))
                    cols = cols.Where(f => config.Columns.Contains(f.ColumnName)).ToList();
                // A table left without columns is omitted.
                if (cols.Count == 0) continue;
                // The fields layout needs the marker and exactly one row; anything else prints as
                // a grid.
                if (dt.ExtendedProperties.ContainsKey(FieldsTable) && dt.Rows.Count == 1)
                {
                    Paragraph p = new Paragraph();
                    foreach (DataColumn c in cols)
                    {
                        // Captions are the column headers, or the property names in the fall-back
                        // case.
                        p.Inlines.Add(new Run(c.Caption + "：" + dt.Rows[0][c]));
                        p.Inlines.Add(new LineBreak());
                    }
                    doc.Blocks.Add(p);
                    continue;
                }
                Table table = new Table { CellSpacing = 0 };
                TableRowGroup group = new TableRowGroup();
                table.RowGroups.Add(group);
                // The header row shows captions, and each data row converts values with
                // Convert.ToString, so empty cells print blank.
                group.Rows.Add(Row(cols.Select(f => f.Caption), FontWeights.Bold));
                foreach (DataRow r in dt.Rows)
                    group.Rows.Add(Row(cols.Select(f => Convert.ToString(r[f])), FontWeights.Normal));
                doc.Blocks.Add(table);
            }
            PrintDialog pd = new PrintDialog();
            // Cancelling the dialog discards the document and prints nothing.
            if (pd.ShowDialog() != true) return;
            // The page is sized only now, to the chosen printer's printable area.
            doc.PageWidth = pd.PrintableAreaWidth;
            doc.PageHeight = pd.PrintableAreaHeight;
            // A column width equal to the page width keeps the flow document to one column per
            // page.
            doc.ColumnWidth = pd.PrintableAreaWidth;
            doc.PagePadding = new Thickness(40);
            // The title also names the print job.
            pd.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, title);
        }

        private static TableRow Row(IEnumerable<string> texts, FontWeight weight)
        {
            TableRow row = new TableRow();
            // Each cell gets a thin black border and small padding, so header and data rows form a
            // grid.
            foreach (string s in texts)
                row.Cells.Add(new TableCell(new Paragraph(new Run(s))) { BorderBrush = Brushes.Black, BorderThickness = new Thickness(0.5), Padding = new Thickness(2), FontWeight = weight });
            return row;
        }
    }
}
