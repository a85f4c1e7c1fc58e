/*
 * Date-range picker control that fills a start and end picker from a preset chosen in
 * comboBoxDate, padded with the configured work start and end times. When CanFilterByDate is on,
 * FilterData sorts a list of IOrder items in place and groups them into year, month, week or day
 * buckets keyed by a readable date label. The grouping methods all rely on that sort, taking the
 * first and last item as the overall range. Changing the end picker checks it against the start
 * picker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility.Configuration;
using ELLADOR.Data;
using ELLADOR.Data.Interface;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// UCDateTime.xaml 的交互逻辑
    /// </summary>
    public partial class UCDateTime : UserControl
    {
        #region 构造函数
        /// <summary>
        /// 日期控件
        /// </summary>
        public UCDateTime()
        {
            this.InitializeComponent();
			// In the designer the handlers and presets are skipped, so no config or database
			// values are touched there.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
            // Handlers are attached before InitVar sets the selected indexes, so those assignments
            // fire SetDateTime and ChangeType and the pickers start filled.
            this.InitEvent();
            this.InitVar();
        }
        #endregion

        #region 成员变量
        //能否按日期筛选的属性值
        private bool canFilterByDate = false;
        #endregion

        #region InitVar
        private void InitVar()
        {
            // The filter grid starts collapsed because canFilterByDate starts false;
            // CanFilterByDate's setter keeps it in step later.
            this.gridFilter.Visibility = this.canFilterByDate ? Visibility.Visible : Visibility.Collapsed;
            this.comboBoxDate.SelectedIndex = 3;
            this.comboBoxType.SelectedIndex = 2;
        }
        #endregion

        #region InitEvent
        private void InitEvent()
        {
            this.comboBoxDate.SelectionChanged += new SelectionChangedEventHandler((ss, ee) => SetDateTime());
            this.comboBoxType.SelectionChanged += new SelectionChangedEventHandler((ss, ee) => ChangeType());
            this.dateTimePickerEnd.ValueChanged += new RoutedPropertyChangedEventHandler<object>((ss, ee) => IsDateTimeOK());
        }

        private void IsDateTimeOK()
        {
            // An empty picker compares as false, so nothing is checked until both hold a value.
            if (this.dateTimePickerEnd.Value < this.dateTimePickerStart.Value)
            {
                MessageWindow.Show("结束日期不能小于开始日期");
                // The end picker is moved back to the start value after the message, so the range
                // stays non-negative.
                this.dateTimePickerEnd.Value = this.dateTimePickerStart.Value;
            }
        }

        private void ChangeType()
        {
            // The day-count box is usable only when the last type item is chosen, which FilterData
            // routes to FilterByDay through its default case.
            this.intergerUpDownDay.IsEnabled = this.comboBoxType.SelectedIndex == this.comboBoxType.Items.Count - 1;
        }
        #endregion

        #region 日期设置
        private void SetDateTime()
        {
            // These strings are used only when the selected index matches no case, such as -1.
            // WorkStart and WorkEnd must each supply the HHmmss part so ParseExact below accepts
            // the 14-digit string.
            string start = "19840924" + DrateNoConfig.UserConfig.WorkStart;
            string end = "19890615" + DrateNoConfig.UserConfig.WorkEnd;
            switch (this.comboBoxDate.SelectedIndex)
            {
                case 0:
                    start = DateTime.Now.ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkStart;
                    end = DateTime.Now.ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkEnd;
                    break;
                case 1:
                    // Current Monday to Sunday: on a Wednesday (DayOfWeek 3) the start moves by
                    // 1-3 = -2 days to Monday and the end by 7-3 = 4 days to Sunday; on Sunday it
                    // moves -6 and 0.
                    start = DateTime.Now.AddDays(DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? -6 : (1 - (int)DateTime.Now.DayOfWeek)).ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkStart;
                    end = DateTime.Now.AddDays(DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? 0 : (7 - (int)DateTime.Now.DayOfWeek)).ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkEnd;
                    break;
                case 2:
                    // Previous Monday to Sunday: on a Wednesday the start moves -6-3 = -9 days and
                    // the end -3 days; on Sunday the offsets are -13 and -7.
                    start = DateTime.Now.AddDays(DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? -13 : (-6 - (int)DateTime.Now.DayOfWeek)).ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkStart;
                    end = DateTime.Now.AddDays(DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? -7 : (-(int)DateTime.Now.DayOfWeek)).ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkEnd;
                    break;
                case 3:
                    // Current month: on the 15th of a 30-day month the start moves -14 days to the
                    // 1st and the end moves 30-15 = 15 days to the 30th.
                    start = DateTime.Now.AddDays((1 - DateTime.Now.Day)).ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkStart;
                    end = DateTime.Now.AddDays(DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) - DateTime.Now.Day).ToString("yyyyMMdd") + DrateNoConfig.UserConfig.WorkEnd;
                    break;
                case 4:
                    start = DateTime.Now.AddMonths(-1).ToString("yyyyMM") + "01" + DrateNoConfig.UserConfig.WorkStart;
                    // DaysInMonth is at least 28, so appending it always gives a two-digit day.
                    end = DateTime.Now.AddMonths(-1).ToString("yyyyMM") + DateTime.DaysInMonth(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month) + DrateNoConfig.UserConfig.WorkEnd;
                    break;
                case 5:
                    start = DateTime.Now.Year.ToString() + "0101" + DrateNoConfig.UserConfig.WorkStart;
                    end = DateTime.Now.Year.ToString() + "12" + DateTime.DaysInMonth(DateTime.Now.Year, 12).ToString() + DrateNoConfig.UserConfig.WorkEnd;
                    break;
                case 6:
                    // Runs from the OrderDateTime of DbDefine.JieZhuanStart, or the earliest
                    // DateTime when it is null, up to the end of today; the work times are not
                    // used here.
                    if (DbDefine.JieZhuanStart == null)
                        start = "00010101000000";
                    else
                        start = DbDefine.JieZhuanStart.OrderDateTime.ToString("yyyyMMddHHmmss");
                    end = DateTime.Now.ToString("yyyyMMdd") + "235959";
                    break;
            }
            // ParseExact with a null provider uses the current culture and throws FormatException
            // if the combined string is not exactly yyyyMMddHHmmss.
            this.dateTimePickerStart.Value = DateTime.ParseExact(start, "yyyyMMddHHmmss", null);
            this.dateTimePickerEnd.Value = DateTime.ParseExact(end, "yyyyMMddHHmmss", null);
        }
        #endregion

        #region FilterData
        /// <summary>
        /// 执行过滤操作
        /// </summary>
        public Dictionary<string, List<object>> FilterData(IList obj)
        {
            // Returns null when filtering is off or the list is null or empty; every element must
            // implement IOrder, or the casts below throw.
            if (!this.canFilterByDate || obj == null || obj.Count == 0)
                return null;
            // Sorts the caller's list itself, ascending by OrderDateTime, so the caller sees the
            // new order afterwards.
            this.Sort(obj);
            switch (this.comboBoxType.SelectedIndex)
            {
                case 0:
                    return FilterByYear(obj);
                case 1:
                    return FilterByMonth(obj);
                case 2:
                    return FilterByWeek(obj);
                default:
                    return FilterByDay(obj);
            }
        }

        private Dictionary<string, List<object>> FilterByYear(IList obj)
        {
            Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
            DateTime firstDate = ((IOrder)obj[0]).OrderDateTime;
            DateTime endDate = ((IOrder)obj[obj.Count-1]).OrderDateTime;

            // Every year from first to last gets a key, even with no orders: items in 2019 and
            // 2021 give keys 2019, 2020 (empty) and 2021.
            for (int i = 0; i <= endDate.Year - firstDate.Year; i++)
            {
                int year = firstDate.Year + i;
                List<object> list = new List<object>();
                foreach (IOrder o in obj)
                    if (o.OrderDateTime.Year == year)
                        list.Add(o);
                dic.Add(year.ToString(), list);
            }
            return dic;
        }

        private Dictionary<string, List<object>> FilterByMonth(IList obj)
        {
            Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
            DateTime firstDate = ((IOrder)obj[0]).OrderDateTime;
            DateTime endDate = ((IOrder)obj[obj.Count - 1]).OrderDateTime;
            // The loop runs length + 1 times so both end months are included. AddMonths clamps the
            // day, so January 31 plus one month still falls in February.
            int length = this.GetAllMonth(firstDate, endDate);
            for (int i = 0; i < length + 1; i++)
            {
                DateTime dt = firstDate.AddMonths(i);
                List<object> list = new List<object>();
                foreach (IOrder o in obj)
                    if (o.OrderDateTime.Year == dt.Year && o.OrderDateTime.Month == dt.Month)
                        list.Add(o);
                dic.Add(dt.ToString("yyyy-MM"), list);
            }
            return dic;
        }

        private Dictionary<string, List<object>> FilterByWeek(IList obj)
        {
            Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
            DateTime firstDate = ((IOrder)obj[0]).OrderDateTime;
            DateTime endDate = ((IOrder)obj[obj.Count - 1]).OrderDateTime;
            // Weeks run from Monday to Sunday and each week is one span: the first starts at the
            // first date, the last ends at the last date.
            DateTime weekEnd;
            for (DateTime start = firstDate.Date; start <= endDate; start = weekEnd.AddDays(1))
            {
                // Days left until Sunday: Sunday (0) gives 0, Monday (1) gives 6 and Wednesday (3)
                // gives 4, so the first span may be short.
                weekEnd = start.AddDays((7 - (int)start.DayOfWeek) % 7);
                // The last span is cut at the last order; the next start then lies after endDate
                // and the loop stops.
                if (weekEnd > endDate) weekEnd = endDate;
                dic.Add(start.ToString("yyyy-MM-dd") + " - " + weekEnd.ToString("yyyy-MM-dd"), this.GetList(obj, start, weekEnd));
            }
            return dic;
        }

        private Dictionary<string, List<object>> FilterByDay(IList obj)
        {
            Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
            DateTime firstDate = ((IOrder)obj[0]).OrderDateTime;
            DateTime endDate = ((IOrder)obj[obj.Count-1]).OrderDateTime;
            // Counts days inclusively, and spans of N days are laid from the first date. Unlike
            // weeks, the last span is not cut: 10 days with N = 3 start at offsets 0, 3, 6 and 9,
            // the last covering days 10 to 12.
            int length = this.GetAllDay(firstDate, endDate);
            // The span length comes from the day box, at least 1 by its XAML Minimum; an emptied
            // box counts as 1, its XAML Value. A zero value would make the loop never end.
            for (int i = 0; i < length; i+=this.intergerUpDownDay.Value.GetValueOrDefault(1))
            {
                DateTime start = firstDate.AddDays(i);
                DateTime end = firstDate.AddDays(i + this.intergerUpDownDay.Value.GetValueOrDefault(1) - 1);
                dic.Add(start.ToString("yyyy-MM-dd - ") + end.ToString("yyyy-MM-dd"), this.GetList(obj, start, end));
            }
            return dic;
        }

        private List<object> GetList(IList obj, DateTime start, DateTime end)
        {
            List<object> list = new List<object>();
            foreach (IOrder o in obj)
                if (o.OrderDateTime.Date >= start.Date && o.OrderDateTime.Date <= end.Date)
                    list.Add(o);
            return list;
        }

        private int GetAllMonth(DateTime firstDate,DateTime endDate)
        {
            // Calendar-month difference that ignores the day: December 2020 to February 2021 gives
            // 12 + (2 - 12) = 2.
            return (endDate.Year - firstDate.Year) * 12 + (endDate.Month - firstDate.Month);
        }

        private int GetAllDay(DateTime firstDate,DateTime endDate)
        {
            int allMonth = GetAllMonth(firstDate, endDate);
            if (allMonth == 0)
                return endDate.Day - firstDate.Day + 1;
            // Days left in the first month (inclusive) plus the end day, with whole middle months
            // added below: January 30 to March 2 in a non-leap year gives 2 + 2, then February's
            // 28, for 32.
            int result = DateTime.DaysInMonth(firstDate.Year, firstDate.Month) - firstDate.Day + 1 + endDate.Day;
            for (int i = 1; i < allMonth; i++)
            {
                DateTime dt = firstDate.AddMonths(i);
                result += DateTime.DaysInMonth(dt.Year, dt.Month);
            }
            return result;
        }

        /// <summary>
        /// Exchange sort in place, ascending by OrderDateTime, quadratic in the count; items with
        /// equal times may change their relative order.
        /// </summary>
        private void Sort(IList obj)
        {
            int length = obj.Count;
            for (int i = 0; i < length; i++)
            {
                for (int j = i + 1; j < length; j++)
                {
                    if (((IOrder)obj[i]).OrderDateTime > ((IOrder)obj[j]).OrderDateTime)
                    {
                        object o = obj[i];
                        obj[i] = obj[j];
                        obj[j] = o;
                    }
                }
            }

        }
        #endregion

        #region Property
        /// <summary>
        /// 获取或者设置是否能够按照日期查询
        /// </summary>
        public bool CanFilterByDate
        {
            get { return this.canFilterByDate; }
            set { this.canFilterByDate = value; this.gridFilter.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDateTime
        {
            // An empty picker yields DateTime.MinValue rather than null.
            get { return this.dateTimePickerStart.Value.GetValueOrDefault(); }
        }
        /// <summary>
        /// 开始日期字符串
        /// </summary>
        public string StartDateTimeString
        {
            // Uses the same 14-digit layout that SetDateTime parses, so a value read here can be
            // parsed back with that format.
            get { return this.StartDateTime.ToString("yyyyMMddHHmmss"); }
        }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDateTime
        {
            get { return this.dateTimePickerEnd.Value.GetValueOrDefault(); }
        }
        /// <summary>
        /// 结束日期字符串
        /// </summary>
        public string EndDateTimeString
        {
            get { return this.EndDateTime.ToString("yyyyMMddHHmmss"); }
        }
        #endregion
    }
}
