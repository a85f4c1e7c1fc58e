/*
 * Per-user preferences kept as a serializable set of properties, each backed by a private field
 * whose initializer supplies its default. No property validates its value except DataGridBinding,
 * whose setter refuses null; with the field initializer, that keeps the grid list from ever being
 * null. GetUserUIparams uses that list as a find-or-create lookup keyed by table, so grid layout
 * entries build up in this object and are saved along with it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DrateNo.Utility.Configuration
{
    /// <summary>
    /// 用户配置数据(用户个性化设置)
    /// </summary>
    [Serializable]
    public class UserConfig
    {
        /// <summary>
        /// 语言
        /// </summary>
        public string Language 
        {
            // Defaults to an empty string rather than null.
            get { return lang; } 
            set { lang = value; } 
        }

        /// <summary>
        /// 是否显示消息窗口
        /// </summary>
        public bool ShowMessageWindow 
        {
            // Defaults to false.
            get { return showMessageWindow; } 
            set { showMessageWindow = value; }
        }

        /// <summary>
        /// 消息窗体宽度
        /// </summary>
        public double MessageFormWidth 
        {
            // Width and height are doubles, and each defaults to 250.
            get { return messageFormWidth; } 
            set { messageFormWidth = value; } 
        }

        /// <summary>
        /// 消息窗体高度
        /// </summary>
        public double MessageFormHeight 
        {
            get { return messageFormHeight; }
            set { messageFormHeight = value; } 
        }

        /// <summary>
        /// 进度使用图片
        /// </summary>
        public bool ScheduleSUseImageForFlag 
        {
            // Defaults to false, and the four image paths below default to empty strings.
            get { return scheduleSUseImageForFlag; } 
            set { scheduleSUseImageForFlag = value; } 
        }

        /// <summary>
        /// 0%-20%的进度指示图片
        /// </summary>
        public string ScheduleImage0 
        {
            // Each image property covers one 20-percent band, in order: 0 for 0–20%, 1 for 20–40%,
            // 2 for 40–60% and 3 for 60–80%.
            get { return scheduleImage0; }
            set { scheduleImage0 = value; } 
        }

        /// <summary>
        /// 20%-40%的进度指示图片
        /// </summary>
        public string ScheduleImage1 
        {
            get { return scheduleImage1; } 
            set { scheduleImage1 = value; } 
        }

        /// <summary>
        /// 40%-60%的进度指示图片
        /// </summary>
        public string ScheduleImage2 
        {
            get { return scheduleImage2; } 
            set { scheduleImage2 = value; } 
        }

        /// <summary>
        /// 60%-80%的进度指示图片
        /// </summary>
        public string ScheduleImage3 
        {
            get { return scheduleImage3; } 
            set { scheduleImage3 = value; } 
        }

        /// <summary>
        /// 出货单产品价格：0 = 按零售价，1 = 按批发价，2 = 按批发2价
        /// </summary>
        public int ProductPrice 
        {
            // Stored as a plain int with default 0 (retail); this class does not reject values
            // other than 0, 1 and 2.
            get { return productPrice; } 
            set { productPrice = value; }
        }

        /// <summary>
        /// SMTP邮件服务器
        /// </summary>
        public string EmailSmtp 
        {
            // The mail settings default to an empty server, name and password, with SSL off and
            // port 25.
            get { return emailSmtp; } 
            set { emailSmtp = value; } 
        }

        /// <summary>
        /// 邮件名称
        /// </summary>
        public string EmailName 
        {
            get { return emailName; } 
            set { emailName = value; } 
        }

        /// <summary>
        /// 邮件密码
        /// </summary>
        public string EmailPwd 
        {
            get { return emailPwd; } 
            set { emailPwd = value; } 
        }

        /// <summary>
        /// 邮件SSL
        /// </summary>
        public bool EmailSsl 
        {
            get { return emailSsl; } 
            set { emailSsl = value; } 
        }

        /// <summary>
        /// 端口
        /// </summary>
        public int EmailPort 
        {
            get { return emailPort; } 
            set { emailPort = value; } 
        }

        /// <summary>
        /// 上班时间
        /// </summary>
        public string WorkStart 
        {
            // Kept as a string. Read as hours, minutes and seconds, the defaults 000001 and 235959
            // span the day from 00:00:01 to 23:59:59.
            get { return ws; } 
            set { ws = value; } 
        }

        /// <summary>
        /// 下班时间
        /// </summary>
        public string WorkEnd 
        {
            get { return we; } 
            set { we = value; } 
        }

        /// <summary>
        /// 自动同步数据
        /// </summary>
        public bool SynchronousData 
        {
            // Defaults to true, unlike the other boolean settings here.
            get { return synchronousData; } 
            set { synchronousData = value; } 
        }

        /// <summary>
        /// 到日警示(+天数)
        /// </summary>
        public int AlertTime 
        {
            // A number of days, with a default of 10.
            get { return alertTime; } 
            set { alertTime = value; } 
        }

        /// <summary>
        /// 保存的数据网格列伸缩属性
        /// </summary>
        [XmlArray("UserUIparams")]
        public List<UserUIparams> DataGridBinding
        {
            // The XmlArray attribute makes XML serialization write this list as an array element
            // named UserUIparams.
            get { return m_aceColumns; }
            set
            {
                // Rejecting null keeps the Find and Add calls in GetUserUIparams from failing
                // after a value is assigned.
                if (value == null) 
                    throw new ArgumentNullException("value");
                m_aceColumns = value;
            }
        }

        /// <summary>
        /// 获取或创建对应的数据网格绑定类,这里使用表名做参数
        /// </summary>
        /// <param name="tableText"></param>
        /// <returns></returns>
        public UserUIparams GetUserUIparams(DataTableText tableText)
        {
            // Find returns the first entry whose TableText equals the argument, so if duplicates
            // exist, later ones are never returned.
            var result = DataGridBinding.Find(f => f.TableText == tableText);
            if(result == null)
            {
                // When no entry exists, a new one is created and added to the list. The next call
                // for the same table then returns this same instance, and changes made to it stay
                // in DataGridBinding.
                result = new UserUIparams() { TableText = tableText };
                DataGridBinding.Add(result);
            }
            return result;
        }

        /// <summary>
        /// 语言
        /// </summary>
        private string lang = string.Empty;
        
        /// <summary>
        /// 是否显示弹出窗口
        /// </summary>
        private bool showMessageWindow = false;
        
        /// <summary>
        /// 消息窗口宽度
        /// </summary>
        private double messageFormWidth = 250;
        
        /// <summary>
        /// 消息窗口高度
        /// </summary>
        private double messageFormHeight = 250;
        
        /// <summary>
        /// 是否使用图片显示
        /// </summary>
        private bool scheduleSUseImageForFlag = false;

        /// <summary>
        /// 0%-20%的进度指示图片
        /// </summary>
        private string scheduleImage0 = string.Empty;
        
        /// <summary>
        /// 20%-40%的进度指示图片
        /// </summary>
        private string scheduleImage1 = string.Empty;
        
        /// <summary>
        /// 40%-60%的进度指示图片
        /// </summary>
        private string scheduleImage2 = string.Empty;
        
        /// <summary>
        /// 60%-80%的进度指示图片
        /// </summary>
        private string scheduleImage3 = string.Empty;

        /// <summary>
        /// 出货单产品价格：0 = 按零售价，1 = 按批发价，2 = 按批发2价
        /// </summary>
        private int productPrice = 0;

        /// <summary>
        /// SMTP邮件服务器
        /// </summary>
        private string emailSmtp = string.Empty;
        
        /// <summary>
        /// 邮件名称
        /// </summary>
        private string emailName = string.Empty;
        
        /// <summary>
        /// 邮件密码
        /// </summary>
        private string emailPwd = string.Empty;
        
        /// <summary>
        /// SSL
        /// </summary>
        private bool emailSsl = false;
        
        /// <summary>
        /// 端口号以int32存储
        /// </summary>
        private int emailPort = 25;

        /// <summary>
        /// 上班时间
        /// </summary>
        private string ws = "000001";

        /// <summary>
        /// 下班时间
        /// </summary>
        private string we = "235959";
        
        /// <summary>
        /// 自动同步数据
        /// </summary>
        private bool synchronousData = true;
        
        /// <summary>
        /// 到日警示
        /// </summary>
        private int alertTime = 10;
        
        /// <summary>
        /// 存储因窗体大小改变而保存xml的值数据(数据网格)
        /// </summary>
        private List<UserUIparams> m_aceColumns = new List<UserUIparams>();
    }
}
