/*
 * Keeps an enabled button's opacity swinging between 1 and 0.6, one second each way. Pulse reruns
 * on load and on every enabled change, and the null passed when disabled removes the animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 可用时以透明度缓慢闪动（脉冲）的按钮
    /// </summary>
    public class PulseButton : Button
    {
        private static readonly DoubleAnimation pulse = new DoubleAnimation(1, 0.6, new Duration(TimeSpan.FromSeconds(1))) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever };

        public PulseButton()
        {
            Loaded += (ss, ee) => Pulse();
            IsEnabledChanged += (ss, ee) => Pulse();
        }

        private void Pulse()
        {
            BeginAnimation(OpacityProperty, IsEnabled ? pulse : null);
        }
    }
}
