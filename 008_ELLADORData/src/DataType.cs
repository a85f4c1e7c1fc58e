namespace ELLADOR.Data
{
    /// <summary>
    /// 数据库类型。配置以名称保存并用 Enum.Parse 读回；同一种库的各个名称取同一个值：
    /// 本地文件库都是 SQLITE，SQL Server 都是 MSSQL。
    /// </summary>
    public enum DataType
    {
        SQLITE = 0,
        MSSQL = 1,
        MySql = 2,
        Shop = 3,
        SQLite = SQLITE,
        SQLit = SQLITE,
        Access = SQLITE,
        AccessOleDb = SQLITE,
        mssql = MSSQL,
        Sqlserver = MSSQL,
        mysql = MySql,
    }
    /// <summary>
    /// 授权版本
    /// </summary>
    public enum VerInfo
    {
        开发版,
        高级版,
    }
}
