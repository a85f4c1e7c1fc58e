namespace ProductS
{
    /// <summary>
    /// 用在销售出库单，采购入库单等商品销售的创建过程中
    /// </summary>
    internal class SalesOrderUtility
    {
        /// <summary>
        /// 销售价钱显示类
        /// </summary>
        public class PriceUtility
        {
            /// <summary>
            /// PriceUtility only pairs a label with an amount. It has no checks, so any text and
            /// any double, negative included, is kept as given.
            /// </summary>
            private string name;
            private double money;
            /// <summary>
            /// 名称 ， 如
            /// 零售价，最低零售价，上次零售价
            /// 库存成本等
            /// </summary>
            public string Name
            {
                get { return this.name; }
                set { this.name = value; }
            }
            /// <summary>
            /// 钱数
            /// </summary>
            public double Money
            {
                get { return this.money; }
                set { this.money = value; }
            }
        }
    }
}
