using System.IO;
using ELLADOR.Data;

namespace DrateNo.Tests
{
    /// <summary>
    /// Opens a fresh database the way the program does: a new SQLite file through SQLdata.SqlConfig,
    /// which builds the schema, the default data and the root user.
    /// </summary>
    static class TestDb
    {
        public static void Open()
        {
            string file = Path.Combine(Path.GetTempPath(), "drateNo_test_" + System.Guid.NewGuid().ToString("N") + ".db");
            DbDefine.dbFile = file;
            SQLdata.SqlConfig = new SQLdata.SqlString(DataType.SQLITE, "", file, 0, "", "", 0, 0);
        }
    }
}
