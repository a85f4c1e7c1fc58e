/*
 * Enumerations shared by POS: EnumMode travels with Logined, and EnumEditProduct travels with
 * dEditProduct.
 */
namespace POS
{
    public enum EnumUI
    {
        登陆,
        零售,
        结账
    }

    /// <summary>
    /// 零售,退货
    /// </summary>
    public enum EnumMode
    {
        零售模式,
        退货模式
    }

    public enum EnumEditProduct
    { 
        添加,
        移除,
        编辑数量,
        编辑价格,
    }

    public enum EnumProductSMode
    {
        按销量排行,
        自定义
    }
    
}
