/*
 * Routes the message-center menus. A message that points at a record and carries a plugin tag is
 * opened by loading that plugin with the record and a list name derived from it; other messages
 * are shown as text. 待办事项 opens a modeless schedule editor, which Terminate closes. Any other menu
 * still returns true.
 */
using System;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data;
using ELLADOR.Data.Table;

namespace MessageS
{
    /// <summary>
    /// 消息中心插件：我的消息 交给消息所指记录的插件（或显示消息正文），待办事项 打开编辑窗口。
    /// </summary>
    public class MessageSExt : Plugin
    {
        private ScheduleWindow schedule = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            switch (base.TableText)
            {
                case DataTableText.我的消息:
                    var message = base.DataTable as ELLADOR.Data.Table.MessageS;
                    if (message == null) return false;
                    var row = message._Table as DataTableS;
                    if (!string.IsNullOrEmpty(message._Tag) && row != null)
                        return host.ExtentionManager.LoadPlugin(DbDefine.baseDir + message._Tag, null, TableTextOf(row), row, null);
                    MessageWindow.Show(message.OrderDateTime.ToString("yyyy-MM-dd HH:mm"), message.Name + Environment.NewLine + message.Note);
                    break;
                case DataTableText.待办事项:
                    schedule = new ScheduleWindow(base.DataTable as ScheduleS);
                    schedule.Owner = host.WorkAreaWindow;
                    schedule.Show();
                    break;
            }
            return true;
        }

        /// <summary>
        /// 记录所对应的列表名：售后单按其状态，收付款单按其类别，维保合同为 外包合同。
        /// </summary>
        private static DataTableText TableTextOf(DataTableS row)
        {
            if (row is WeiBaoS) return DataTableText.外包合同;
            // Rows other than WeiBaoS and AfterSaleServiceS are read as PayS. The chosen enum
            // value's name must exist in DataTableText for Enum.Parse to succeed.
            string name = row is AfterSaleServiceS ? ((AfterSaleServiceS)row).Enable.ToString() : ((PayS)row).Flag.ToString();
            return (DataTableText)Enum.Parse(typeof(DataTableText), name);
        }

        public override void Terminate()
        {
            if (schedule != null) schedule.Close();
        }
    }
}
