using System.IO;
using ELLADOR.Data;
using ELLADOR.Data.Table;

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

        /// <summary>Balance of the cash account (现金).</summary>
        public static double Cash()
        {
            return (double)SQLdata.ExecuteScalar("select DoubleValue from UniqueS where Id=@p0", new object[] { DbDefine.cashBankId });
        }

        /// <summary>A product as an order line, with its quantity and price.</summary>
        public static ProductS Line(long productSId, double quantity, double price)
        {
            var p = ProductS.GetObject(null, productSId);
            p._TempQuantity = quantity;
            p._TempPrice = price;
            return p;
        }
    }
}
