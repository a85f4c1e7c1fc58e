/*
 * Collects one customer's history by customer id (corSId): after-sale service records, repair
 * records, maintenance contracts and serial-numbered outbound product lines. Each nested class has
 * a static GetList. The service list is filtered by the table query itself. The repair and
 * contract lists load a wider list and keep the customer's rows in memory. SaleRecord runs its own
 * SQL and maps each row to an instance.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;

namespace AfterSaleServiceS
{
    /// <summary>
    /// 客户的历史记录：售后服务、返修、维保合同和带序列号的销售明细（只取本系统中的记录）。
    /// </summary>
    public static class AfterSaleServiceSUtility
    {
        public static class ServiceRecord
        {
            public static IEnumerable<ELLADOR.Data.Table.AfterSaleServiceS> GetList(long corSId)
            {
                // The id and the fixed status set go to the table query unchanged; nothing is
                // filtered here.
                return ELLADOR.Data.Table.AfterSaleServiceS.GetList(corSId, new int[] { 0, 1, 2, 3, 4, 5 });
            }
        }

        public static class RepairRecord
        {
            public static IEnumerable<RepairS> GetList(long corSId)
            {
                // Both leading filters are null, so every repair in the four listed states is
                // loaded and only then narrowed to this customer; ToList runs the filter once
                // instead of on every enumeration.
                return RepairS.GetList(null, null, new RepairS.EnumEnable[] { RepairS.EnumEnable.客户坏件送修, RepairS.EnumEnable.客户坏件取回,
                    RepairS.EnumEnable.供应商坏件送修, RepairS.EnumEnable.供应商坏件返回 }).Where(f => f.CorSId == corSId).ToList();
            }
        }

        public static class WeiBaoRecord
        {
            public static IEnumerable<WeiBaoS> GetList(long corSId)
            {
                // Only contracts flagged 维护中 are loaded; they are then narrowed to this customer
                // in memory.
                return WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中).Where(f => f.CorSId == corSId).ToList();
            }
        }

        /// <summary>
        /// 出库给该客商的商品明细（序列号、商品名称、单号）。
        /// </summary>
        public class SaleRecord
        {
            public string SerialNumber { get; set; }
            public string Name { get; set; }
            public string OrderNO { get; set; }

            public static IEnumerable<SaleRecord> GetList(long corSId)
            {
                var list = new List<SaleRecord>();
                // Quantity < 0 keeps outbound movements only, newest first by Id. The left join
                // keeps a line whose product row is gone, giving a null Name, and the "as string"
                // casts turn database nulls into null instead of throwing.
                foreach (DataRow row in SQLdata.GetDataRows("select ProductSIO.SerialNumber, ProductS.Name, ProductSIO.RelatedOrderNO from ProductSIO left join ProductS on ProductS.Id=ProductSIO.ProductSId where ProductSIO.CorSId=@p0 and ProductSIO.Quantity<0 order by ProductSIO.Id desc",
                    new object[] { corSId }))
                    list.Add(new SaleRecord { SerialNumber = row["SerialNumber"] as string, Name = row["Name"] as string, OrderNO = row["RelatedOrderNO"] as string });
                return list;
            }
        }
    }
}
