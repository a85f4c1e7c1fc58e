/*
 * Shared helpers for three jobs: building a path or URL prefix for attachment files, a merge that
 * rewrites one id value in every table holding a given column, and sending a registration mail
 * over SMTP. GetFilePathStart is static and reads the current configuration. The other two are
 * instance members, and SendMail uses the Email properties set on the same instance.
 */
using System;
using System.Data;
using System.Net.Mail;
using ELLADOR.Data.Table;

namespace ELLADOR.Data
{
    public class Utility
    {
        /// <summary>
        /// 附件路径前缀：根目录（为空时取 DbDefine.dataDir）+ 系统配置 Id + "\" + 子目录。
        /// 上传时文件存于 dataDir + SysConfig.Id + "\" + 表名 + "\" + 文件名（见 UCImage.UpdateImage）。
        /// 服务器数据库且未给根目录时为 DHserver 的 Web 地址 http://服务器:Http端口/ + Id + "/" + 子目录，
        /// 其后的部分即 DHserver 数据目录下的路径（见其 DELMSG）。
        /// </summary>
        public static string GetFilePathStart(string root, string dir)
        {
            long id = SysConfig.SysConfigParams.Id;
            // The URL form is chosen only for an MSSQL database with no root given. For example,
            // with config Id 5 and dir Image, the result is the server name and HTTP port followed
            // by /5/Image/.
            if (string.IsNullOrEmpty(root) && SQLdata.SqlConfig.DataType == DataType.MSSQL)
                return "http://" + SQLdata.SqlConfig.IPorName + ":" + SQLdata.SqlConfig.HttpPort + "/" + id + "/" + (string.IsNullOrEmpty(dir) ? "" : dir + "/");
            // For example, a root of C:\Data\ with Id 5 and an empty dir gives C:\Data\5\. No
            // separator is added before the Id, so the root must end with one.
            return (string.IsNullOrEmpty(root) ? DbDefine.dataDir : root)
                + id + "\\" + (string.IsNullOrEmpty(dir) ? "" : dir + "\\");
        }
        /// <summary>
        /// 合并：所有表中列 columnName 等于 fromId 的行改为 toId。
        /// </summary>
        public void MergeProperty(string columnName, long fromId, long toId)
        {
            DataRowCollection tables = SQLdata.SqlConfig.DataType == DataType.MSSQL
                ? SQLdata.GetDataRows("select TABLE_NAME from INFORMATION_SCHEMA.COLUMNS where COLUMN_NAME=@p0", new object[] { columnName })
                : SQLdata.GetDataRows("select m.name from sqlite_master m, pragma_table_info(m.name) p where m.type='table' and p.name=@p0", new object[] { columnName });
            // Each table gets its own update statement, with no transaction in this method.
            foreach (DataRow row in tables)
                SQLdata.ExecuteNonQuery("update [" + row[0] + "] set [" + columnName + "]=@p0 where [" + columnName + "]=@p1", new object[] { toId, fromId });
        }
        /// <summary>SMTP 服务器、端口、SSL 与邮箱密码（用户配置中所存）。</summary>
        public string EmailSmtp { get; set; }
        public int EmailPort { get; set; }
        public bool EmailSsl { get; set; }
        public string EmailPwd { get; set; }
        /// <summary>
        /// 向 mailAddress 发送本系统的登记信息（系统名称、公司名称与公司邮箱），
        /// 经由 EmailSmtp:EmailPort，以 mailAddress 与 EmailPwd 登录。
        /// </summary>
        public void SendMail(string mailAddress)
        {
            // Any exception is logged and swallowed, so callers get no signal that the mail was
            // not sent.
            try
            {
                using (var client = new SmtpClient(EmailSmtp, EmailPort) { EnableSsl = EmailSsl, Credentials = new System.Net.NetworkCredential(mailAddress, EmailPwd) })
                using (var msg = new MailMessage())
                {
                    msg.To.Add(mailAddress);
                    // A new MailMessage has no sender, so From is set to mailAddress, and the mail
                    // goes to and from the same address.
                    if (msg.From == null) msg.From = new MailAddress(mailAddress);
                    msg.Subject = DbDefine.SystemName;
                    msg.Body = SysConfig.SysConfigParams.CompanyName + "\r\n" + SysConfig.SysConfigParams.CompanyEmail;
                    client.Send(msg);
                }
            }
            catch (Exception e)
            {
                ErrorS.WriteLogFile("SendMail\r\n" + e.Message);
            }
        }
    }
}
