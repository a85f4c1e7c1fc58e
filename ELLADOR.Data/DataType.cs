namespace ELLADOR.Data
{
    /// <summary>
    /// 数据库类型。配置以名称保存并用 Enum.Parse 读回：本地文件库为 SQLITE，SQL Server 为 MSSQL。
    /// </summary>
    public enum DataType
    {
        SQLITE = 0,
        MSSQL = 1,
        MySql = 2,
        Shop = 3,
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
