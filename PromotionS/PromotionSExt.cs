/*
 * Plugin entry point that opens an editing window for the data table it is attached to. Initialize
 * stores the host and creates at most one of the two windows, owned by the host's work area
 * window. Terminate closes whichever window was created.
 */
using System.Diagnostics;
using System.Windows;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PromotionS {
    public class PromotionSExt : Plugin {
        IPluginHost m_host = null;

        #region 插件初始化
        WindowCoupons coupons = null;//抵用
        WindowPromotion promotion = null;//促销
        /// <summary>
        /// Returns false only when no host is given. Otherwise the host is stored before a window
        /// is chosen.
        /// </summary>
        public override bool Initialize(IPluginHost host) {
            Debug.Assert(host != null);
            if (host == null)
                return false;
            this.m_host = host;
            // 优惠券 opens the coupon window and 促销方案 opens the promotion window. Any other table opens
            // nothing but still returns true.
            switch (this.TableText) {
                case DataTableText.优惠券:
                    coupons = new WindowCoupons();
                    coupons.Init(this.DataTable as CouponsS);
                    // Owning the window by the host's work area keeps it above that window. Show
                    // returns at once, so Initialize does not wait for editing to finish.
                    coupons.Owner = host.WorkAreaWindow;
                    coupons.Show();
                    break;
                case DataTableText.促销方案:
                    promotion = new WindowPromotion();
                    promotion.Init(this.DataTable as ELLADOR.Data.Table.PromotionS);
                    promotion.Owner = host.WorkAreaWindow;
                    promotion.Show();
                    break;
            }
            return true;
        }
        /// <summary>
        /// Closes only windows that Initialize created. If neither was created, nothing happens.
        /// </summary>
        public override void Terminate() {
            if (coupons != null)
                coupons.Close();
            if (promotion != null)
                promotion.Close();
        }
        #endregion
    }
}
