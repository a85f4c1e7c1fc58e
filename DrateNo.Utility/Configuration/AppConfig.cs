/*
 * Holds the application's settings as one serializable object: common UI flags, server connection
 * values, shop parameters, per-shop data adjustments, POS display options, window geometry and
 * print columns. Each setting is a private field with a default initializer, exposed through a
 * public read/write property, so XmlSerializer can write and read the object. XmlArray attributes
 * name the list elements. A few accessors change values on the way in or out: BrushString,
 * DataFlag, PosProductFontSize, PosCashboxMoney and PrinterCount. FileTools reaches one shared
 * instance through DrateNoConfig.AppConfig.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Xml.Serialization;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.Configuration
{
    /// <summary>
    /// 参数文件
    /// </summary>
    [Serializable]
    public class AppConfig
    {
        #region Common
        /// <summary>
        /// Each field initializer is the default that stays in place when the loaded data lacks
        /// that value. The XML form carries the public properties, not these private fields.
        /// </summary>
        private bool autoLoadTabTip = false;
        /// <summary>
        /// 是否自动调用输入法
        /// </summary>
        public bool AutoLoadTabTip
        {
            get { return autoLoadTabTip; }
            set { autoLoadTabTip = value; }
        }

        private bool forceUpdate = false;
        /// <summary>
        /// 是否强制用户升级
        /// </summary>
        public bool ForceUpdate
        {
            get { return forceUpdate; }
            set { forceUpdate = value; }
        }

        private string br = "LightGray";
        /// <summary>
        /// 背景色
        /// </summary>
        public string BrushString
        {
            // Null or empty text is replaced by "LightGray" and stored back, so a blank value read
            // from file or set in code comes back as the default. PosBackgroundColor has no such
            // fallback.
            get
            {
                if (string.IsNullOrEmpty(br))
                    br = "LightGray";
                return br;
            }
            set { br = value; }
        }
        #endregion
        #region 
        private bool useBuilt_InWeb = false;
        /// <summary>
        /// 是否启用内置窗口(现在很不稳定暂不启用)
        /// </summary>
        public bool UseBuilt_InWeb
        {
            get { return useBuilt_InWeb; }
            set { useBuilt_InWeb = value; }
        }

        private bool autoRunServer = true;
        /// <summary>
        /// 是否自动开启服务器
        /// </summary>
        public bool AutoRunServer
        {
            get { return autoRunServer; }
            set { autoRunServer = value; }
        }

        private string localIp = string.Empty;
        /// <summary>
        /// 本地IP地址
        /// </summary>
        public string LocalIP
        {
            get { return localIp; }
            set { localIp = value; }
        }

        private string serverIP = string.Empty;
        /// <summary>
        /// 服务器IP地址
        /// </summary>
        public string ServerIP
        {
            get { return serverIP; }
            set { serverIP = value; }
        }

        /// <summary>
        /// This is the default port when none is stored. Nothing here checks that the number lies
        /// in the 0–65535 range.
        /// </summary>
        private int serverPort = 1984;
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int ServerPort
        {
            get { return serverPort; }
            set { serverPort = value; }
        }

        /// <summary>
        /// Written as 1 * 60, so the default is 60. No lower bound is enforced, so 0 or negative
        /// values pass through unchanged.
        /// </summary>
        private int reloadDataTime = 1 * 60;
        /// <summary>
        /// 数据重新加载时间间隔
        /// </summary>
        public int ReloadDataTime
        {
            get { return reloadDataTime; }
            set { reloadDataTime = value; }
        }

        private bool checkUpdate = true;
        /// <summary>
        /// 是否检查更新
        /// </summary>
        public bool CheckUpdate
        {
            get { return checkUpdate; }
            set { checkUpdate = value; }
        }
        #endregion
        #region 门店参数
        private string shopNO = "00";
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopNO
        {
            get { return shopNO; }
            set { shopNO = value; }
        }

        /// <summary>
        /// Defaults to 300 (5 * 60). Like ReloadDataTime, it is a bare int with no range check.
        /// </summary>
        private int delayTime = 5 * 60;
        /// <summary>
        /// 延迟时间
        /// </summary>
        public int DelayTime
        {
            get { return delayTime; }
            set { delayTime = value; }
        }

        /// <summary>
        /// Defaults to 2. This class only stores the number and applies no check against it.
        /// </summary>
        private int searchThreshold = 2;
        /// <summary>
        /// 搜索最小关键字阀值
        /// </summary>
        public int SearchThreshold
        {
            get { return searchThreshold; }
            set { searchThreshold = value; }
        }

        /// <summary>
        /// A plain string slot, empty by default and stored exactly as given.
        /// </summary>
        private string ln2 = string.Empty;
        public string LastPosName
        {
            get { return ln2; }
            set { ln2 = value; }
        }

        /// <summary>
        /// The default is the string form of ELLADOR.Data.DataType.Shop.
        /// </summary>
        private string st = ELLADOR.Data.DataType.Shop.ToString();
        /// <summary>
        /// 门店标记
        /// </summary>
        public string DataFlag
        {
            get { return st; }
            // The setter trims surrounding spaces, so " Shop " is stored as "Shop". Assigning null
            // throws a NullReferenceException from Trim, not an ArgumentNullException.
            set { st = value.Trim(); }
        }
        #endregion
        #region 门店数据配置
        private ObservableCollection<DataConfig> configItems = new ObservableCollection<DataConfig>();
        /// <summary>
        /// 数据调整参数
        /// </summary>
        [XmlArray("DataConfig")]
        public ObservableCollection<DataConfig> DataConfigItems
        {
            get { return configItems; }
            set
            {
                // Null is refused, so readers can always enumerate the collection. Because it is
                // an ObservableCollection, adds and removals raise change notifications for bound
                // WPF views. The XML wrapper element is named DataConfig.
                if (value == null)
                    throw new ArgumentNullException("value");
                configItems = value;
            }
        }

        #endregion
        #region Pos参数
        /// <summary>
        /// The doc comment gives meaning only to 0 and 1, but the setter accepts any int.
        /// </summary>
        private int posOfflineMode = 0;
        /// <summary>
        /// 脱机方式。0：打开保存，1：保留当前账单，不打开保存
        /// </summary>
        public int PosOfflineMode
        {
            get { return posOfflineMode; }
            set { posOfflineMode = value; }
        }

        private int posFontSize = 12;
        /// <summary>
        /// 商品字体大小
        /// </summary>
        public int PosProductFontSize
        {
            // The getter raises values below 8 to 8 and writes that back, so setting 5 reads back
            // as 8. Values of 8 or more are kept unchanged.
            get { if (posFontSize < 8) posFontSize = 8; return posFontSize; }
            set { posFontSize = value; }
        }

        private int posProductShowMode = 0;
        /// <summary>
        /// 商品显示方式:0:价格，1.销量,2:自编,3.品牌,4.单位,5.颜色,6.规格
        /// </summary>
        public int PosProductShowMode
        {
            // The doc comment defines codes 0 to 6, but any int is stored as given.
            get { return posProductShowMode; }
            set { posProductShowMode = value; }
        }

        private int xiaoliang = 0;
        /// <summary>
        /// 商品销售数量显示方式:0:销售数量，1.销售数量+库存数量
        /// </summary>
        public int PosProductSCount
        {
            get { return xiaoliang; }
            set { xiaoliang = value; }
        }

        private string customProductS = string.Empty;
        /// <summary>
        /// 商品自定义模式下显示的项目
        /// </summary>
        public string PosCustomProductS
        {
            get { return customProductS; }
            set { customProductS = value; }
        }

        private int productSMode = 0;
        /// <summary>
        /// 商品价格显示方式:0:售价，1:会员价，2:批发价
        /// </summary>
        public int PosProductSMode
        {
            get { return productSMode; }
            set { productSMode = value; }
        }

        private string posLed = "无";
        /// <summary>
        /// Led型号
        /// </summary>
        public string PosLed
        {
            get { return posLed; }
            set { posLed = value; }
        }

        private bool showCashboxMoney = true;
        /// <summary>
        /// 购物完毕清除找零
        /// </summary>
        public bool ShowCashboxMoney
        {
            get { return showCashboxMoney; }
            set { showCashboxMoney = value; }
        }

        private double cashboxMoney = 0;
        /// <summary>
        /// 钱柜金额
        /// </summary>
        public double PosCashboxMoney
        {
            get { return cashboxMoney; }
            // The setter rounds to SysConfigParams.DecimalPlaces with Math.Round's default
            // rounding to even on exact halves; with 2 places, 10.126 is stored as 10.13. That
            // static value is read every time the property is set, including during
            // deserialization.
            set { cashboxMoney = Math.Round(value, ELLADOR.Data.Table.SysConfig.SysConfigParams.DecimalPlaces); }
        }

        private string jiaoBan = string.Empty;
        /// <summary>
        /// 交班记录
        /// </summary>
        public string PosJiaoBan
        {
            get { return jiaoBan; }
            set { jiaoBan = value; }
        }

        private string posType = string.Empty;
        /// <summary>
        /// 类型
        /// </summary>
        public string PosFlag
        {
            get { return posType; }
            set { posType = value; }
        }
        private string posMode = string.Empty;
        /// <summary>
        /// 模版
        /// </summary>
        public string PosTempleteName
        {
            get { return posMode; }
            set { posMode = value; }
        }

        private string backgroundColor = "Black";
        /// <summary>
        /// 背景色
        /// </summary>
        public string PosBackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        private string foregroundColor = "White";
        /// <summary>
        /// 前景色
        /// </summary>
        public string PosForegroundColor
        {
            get { return foregroundColor; }
            set { foregroundColor = value; }
        }

        private bool isPrintJiaoBan = true;
        /// <summary>
        /// 是否打印交班记录
        /// </summary>
        public bool PosIsPrintJiaoBan
        {
            get { return isPrintJiaoBan; }
            set { isPrintJiaoBan = value; }
        }

        private string posNO = string.Empty;
        /// <summary>
        /// 机器号，在登录时设定
        /// </summary>
        public string PosNO
        {
            get { return posNO; }
            set { posNO = value; }
        }

        private List<PrinterCountConfig> printerCount = new List<PrinterCountConfig>();
        [XmlArray("PrinterCountConfig")]
        public List<PrinterCountConfig> PrinterCount
        {
            // Unlike DataConfigItems and PrintConfigItems, this setter accepts null. The getter
            // then replaces null with a new empty list, so readers never get null.
            get { if (printerCount == null) printerCount = new List<PrinterCountConfig>(); return printerCount; }
            set { printerCount = value; }
        }

        private int dataExchangeTime = 10;
        /// <summary>
        /// 数据交换间隔（分钟）
        /// </summary>
        public int DataExchangeTime
        {
            get { return dataExchangeTime; }
            set { dataExchangeTime = value; }
        }

        #region Window属性
        /// <summary>
        /// 是否单一模式（true）还是多窗口
        /// </summary>
        private bool singleMode = true;
        public bool SingleMode
        {
            get { return singleMode; }
            set { singleMode = value; }
        }

        private bool fullScreen = false;
        /// <summary>
        /// 是否全屏显示
        /// </summary>
        public bool PosFullScreen
        {
            get { return fullScreen; }
            set { fullScreen = value; }
        }

        /// <summary>
        /// The window defaults to 800×600 placed at the origin. These values are stored as given,
        /// with no check that they fit a screen.
        /// </summary>
        private double posLeft = 0;
        /// <summary>
        /// POS左侧距离
        /// </summary>
        public double PosLeft
        {
            get { return posLeft; }
            set { posLeft = value; }
        }

        private double posTop = 0;
        /// <summary>
        /// POS顶端距离
        /// </summary>
        public double PosTop
        {
            get { return posTop; }
            set { posTop = value; }
        }

        private double posWidth = 800;
        /// <summary>
        /// POS宽度
        /// </summary>
        public double PosWidth
        {
            get { return posWidth; }
            set { posWidth = value; }
        }

        private double posHeight = 600;
        /// <summary>
        /// POS高度
        /// </summary>
        public double PosHeight
        {
            get { return posHeight; }
            set { posHeight = value; }
        }
        #endregion

        #endregion
        #region 打印机配置
        private List<PrintConfig> printColumns = new List<PrintConfig>();
        /// <summary>
        /// 商品打印项目
        /// </summary>
        [XmlArray("PrintConfig")]
        public List<PrintConfig> PrintConfigItems
        {
            get { return printColumns; }
            // As with DataConfigItems, null is refused with ArgumentNullException. The XML wrapper
            // element is named PrintConfig.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                printColumns = value;
            }
        }
        #endregion
    }
}
