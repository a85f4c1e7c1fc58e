/*
 * Declares the event delegates and interfaces that the login, sale and payment screen classes
 * implement. A login page raises Logined with the checked user and an EnumMode. A sale screen
 * raises events for paying, gifts, product edits, shift handover, held orders and returns, and is
 * called back through methods such as ProductCalcFinish, OrderFinish and GuaDanFinish. A payment
 * screen raises Payed with the amount and a flag for whether payment completed.
 */
using ELLADOR.Data.Table;

namespace POS
{
    using ProductS = ELLADOR.Data.Table.ProductS;
    #region 登陆模块

    /// <summary>
    /// 按下登陆按钮
    /// </summary>
    /// <param name="mode">零售模式或者退货模式</param>
    public delegate void dLoginToSaleEvent(UserS user,EnumMode mode);

    public interface ILoginTemplete
    {
        event dLoginToSaleEvent Logined; 
    } 
    #endregion

    #region 零售模块
    public delegate void dNoParams();
    /// <summary>
    /// The kind of change comes from EnumEditProduct; quantity and price travel with every edit,
    /// whichever kind it is.
    /// </summary>
    public delegate void dEditProduct(EnumEditProduct edit,ProductS product,double quantity,double price);

    public delegate void dZengSong();

    /// <summary>
    /// 挂单
    /// </summary>
    public delegate void dGuaDan(bool isTemp,bool addOrRemove,string note);

    public delegate void dSaleToPayEvent();

    public interface ISaleTemplete
    {


        /// <summary>
        /// 价格 计算完成
        /// </summary>
        void ProductCalcFinish();

        /// <summary>
        /// Write-only: the implementer is given the store and exposes no getter for it.
        /// </summary>
        StoreS StoreS { set; }
        event dSaleToPayEvent Saled;
        event dZengSong ZengSong;
        event dEditProduct EditProduct;
        /// <summary>
        /// 交班
        /// </summary>
        event dNoParams JiaoBan;
        event dGuaDan GuaDan;
        /// <summary>
        /// 推货
        /// </summary>
        event dNoParams TuiHuo;

        /// <summary>
        /// 初始化界面
        /// </summary>
        void Init();
        
        /// <summary>
        /// 订单 初始化
        /// </summary>
        void InitOrder();

        /// <summary>
        /// 订单完成，页面处理。计算本订单。
        /// </summary>
        void OrderFinish(PosOrderS order);

        void GuaDanFinish(System.Collections.IList guaDanList);
    }

    #endregion
    
    #region 收银结账
    public delegate void dPayToSaleEvent(double payMoney,bool isPayed);

    public interface IPayTemplete
    {
        event dPayToSaleEvent Payed;
    } 
    #endregion
}
