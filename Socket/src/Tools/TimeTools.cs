/*
 * Formats time spans for display.
 */
using System;

namespace Socket.Tools
{
    public static class TimeTools
    {
        /// <summary>
        /// 剩余时间显示, for example 2天3小时4分5秒; a negative span shows as zero.
        /// </summary>
        public static string RemainingTimeShow(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            return time.Days + "天" + time.Hours + "小时" + time.Minutes + "分" + time.Seconds + "秒";
        }
    }
}
