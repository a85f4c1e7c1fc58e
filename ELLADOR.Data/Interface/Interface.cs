using System;
using System.Collections;
using ELLADOR.Data.Table;

namespace ELLADOR.Data.Interface
{
    /// <summary>
    /// 一条记录：CPU 的事件、合并、作废与打印都经由它。
    /// </summary>
    public interface IDataTable
    {
        long Id { get; }
        string TableName { get; }
        DataTableS.EnumDatabaseStatus ZuoFei();
    }
    /// <summary>
    /// 单据：按单据日期分组与打印。
    /// </summary>
    public interface IOrder
    {
        DateTime OrderDateTime { get; }
    }
    /// <summary>
    /// 可由查询窗口按条件取数的表，where 以 " where " 开头。
    /// </summary>
    public interface ISearch
    {
        IList GetListByWhere(string where);
    }
    /// <summary>
    /// 可由 Excel 导入的表：属性按列名赋值后插入。
    /// </summary>
    public interface IDataImport
    {
        DataTableS.EnumDatabaseStatus Insert();
    }
}
