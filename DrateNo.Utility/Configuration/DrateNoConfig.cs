/*
 * Holds program-wide settings as static state. AppConfig is read from the application config file
 * once, when the type is first used, and UserConfig stays null until something assigns it.
 */
using System.Xml.Serialization;
using ELLADOR.Data;

namespace DrateNo.Utility.Configuration
{
    /// <summary>
    /// DrateNo爱多系统设置
    /// </summary>
    public class DrateNoConfig
    {
        public static AppConfig AppConfig
        {
            get { return appConfig; }
        }
        
        private static AppConfig appConfig 
            = ConfigSerializer.LoadConfig(typeof(AppConfig), DbDefine.appConfigFile, true) as AppConfig;

        private static UserConfig config;
        public static UserConfig UserConfig
        {
            get { return config; }
            set { config = value; }
        }
    }
}
