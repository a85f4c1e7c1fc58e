using System.Net.Sockets;
using System.Windows.Interop;
using System.Windows;

namespace DrateNo.Utility.IO
{
    /// <summary>
    /// 同步文件
    /// </summary>
    public class Synchronization
    {
        /// <summary> 更新产品图片 </summary>
        public void SynchronizationProductSImage(object obj)
        {
        }
    }
}
