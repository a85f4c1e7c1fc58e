/*
 * Holds HTTP and database connection settings in a serializable class, one private field with a
 * default value behind each get/set property. Most string setters call Trim on the incoming value,
 * so they need a non-null string; the password and POS offline-index setters store the value
 * exactly as given. The timeout getter is the only accessor that changes state when read.
 */
using System;
using System.Xml.Serialization;

namespace DrateNo.Utility.Configuration
{
	/// <summary>
	/// 数据库配置类
	/// </summary>
	[Serializable]
    public class DataConfig
    {
		//HTTP端口
        private int httpPort = 80;
        public int HttpPort
        {
            get { return httpPort; }
            set { httpPort = value; }
        }

		//HTTP连接超时时间
		private int timeout = 30;
		public int TimeOut
		{
			// A stored value of zero or less is replaced by 500 on read and kept, so after TimeOut
			// = 0 every later read returns 500, not the field's starting 30.
			get{ if (timeout <= 0) timeout = 500; return timeout; }
			set { timeout = value; }
		}

        //是否连接外部数据库
		private string flag = "";
		public string Flag
		{
			get{ return flag; }
			set{ flag = value; }
		}

		//数据库类型
		private string st = ELLADOR.Data.DataType.SQLITE.ToString();
		public string DataType
		{
			get { return st; }
            // The trimming setters here and below call value.Trim(), so assigning null throws
            // rather than storing null.
            set { st = value.Trim(); }
		}

		//数据库名
		private string na = ELLADOR.Data.DbDefine.dbFile;
        public string DataName
        {
            get { return na; }
            set { na = value.Trim(); }
        }

		//服务器地址
		private string mi = "";
        public string DataAddress
        {
            get { return mi; }
            set { mi = value.Trim(); }
        }

		//数据库连接用户名
		private string mu = "";
		public string DataUser
		{
			get{ return mu; }
			set { mu = value.Trim(); }
		}

		//数据库连接密码
		private string mp = "";
		public string DataPassword
		{
			get{ return mp; }
			// Not trimmed, so leading or trailing spaces stay part of the password.
			set{ mp = value; }
		}

		//数据库连接端口
		private int port = 1433;
        /// <summary>
        /// Starts at 1433 whatever DataType holds; nothing here derives the port from the database
        /// type.
        /// </summary>
        public int Port
        {
         	get{ return port;}
            set{ port = value;}
        }

		//上一次连接的服务器
		private string ln = "";
		public string LastName
		{
			get{ return ln; }
			set{ ln = value.Trim(); }
		}

		//POS离线数据已交换到的位置，"表名:Id;"
		private string posOffLineDataIndex = "";
		public string PosOffLineDataIndex
		{
			get { return posOffLineDataIndex; }
			set { posOffLineDataIndex = value; }
		}
    }
}
