/*
 * Provides static application helpers. Init loads the user's configured language, LoadTabTip
 * starts TabTip.exe when the app config asks for it, and FormatStringToInt64 parses
 * comma-separated numbers. It also holds a delegate-based equality comparer and an in-place stable
 * sort of a list by a named property, read through reflection and compared according to the
 * property's type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using System.Data;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Management;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Language;
using DrateNo.Utility.Net;
using Microsoft.Win32;

namespace DrateNo.Utility
{
    public class NormalUtility
    {
        public static void Init()
        {
            Translate.LoadLang(DrateNoConfig.UserConfig.Language);
        }

        public static void Dispose()
        {
        }

        public static void LoadTabTip()
        {
            if (DrateNoConfig.AppConfig.AutoLoadTabTip == true)
            {
                Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Microsoft Shared\Ink\TabTip.exe");
            }
        }

        /// <summary>
        /// Example: "1,2,3" gives [1,2,3], while null or "" gives an empty array. An empty or
        /// non-numeric field, as in "1,,2", makes Convert.ToInt64 throw FormatException.
        /// </summary>
        public static long[] FormatStringToInt64(string text)
        {
            List<long> result = new List<long>();
            if (!string.IsNullOrEmpty(text))
            {
                string[] array = text.Split(',');
                foreach (string value in array)
                {
                    result.Add(Convert.ToInt64(value));
                }
            }
            return result.ToArray();
        }

        public delegate bool EqualsComparer<T>(T x, T y);
        /// <summary>
        /// Items count as equal only when their ToString hash codes match and the delegate also
        /// returns true. Without a delegate, nothing is equal. GetHashCode requires a non-null
        /// item.
        /// </summary>
        public class Compare<T> : IEqualityComparer<T>
        {
            private EqualsComparer<T> _equalsComparer;

            public Compare(EqualsComparer<T> equalsComparer)
            {
                this._equalsComparer = equalsComparer;
            }

            public bool Equals(T x, T y)
            {
                if (null != this._equalsComparer)
                {
                    return this._equalsComparer(x, y);
                }
                return false;
            }

            public int GetHashCode(T obj)
            {
                return obj.ToString().GetHashCode();
            }
        }

        /// <summary>
        /// 对可枚举集合进行排序
        /// </summary>
        /// <param name="items">可枚举集合</param>
        /// <param name="sortName">排序属性名称</param>
        /// <param name="sortDirection">排序方向</param>
        public static void SortColumn(IList items, string sortName, ListSortDirection sortDirection)
        {
            if (items == null || items.Count == 0 || string.IsNullOrEmpty(sortName))
                return;

            for (int i = 1; i < items.Count; i++)
            {
                var key = items[i];
                int j = i;
                while (j > 0 && CompareForDataGridItemSource(items[j - 1], key, sortName, sortDirection == ListSortDirection.Ascending) < 0)
                {
                    items[j] = items[j - 1];
                    j--;
                }
                items[j] = key;
            }
        }

        /// <summary>
        /// 数据源比较函数
        /// </summary>
        private static int CompareForDataGridItemSource(object x, object y, string sortName, bool sortBy)
        {
            PropertyInfo piX = x.GetType().GetProperty(sortName);
            if (piX == null)
                return 1;

            switch (piX.PropertyType.ToString())
            {
                case "System.Int32":
                case "System.Int64":
                    long lx = 0;
                    long ly = 0;
                    if (piX.GetValue(x, null) != null)
                        lx = Convert.ToInt64(piX.GetValue(x, null));
                    if (piX.GetValue(y, null) != null)
                        ly = Convert.ToInt64(piX.GetValue(y, null));
                    // Null numbers count as 0.
                    if (sortBy)
                        return ly.CompareTo(lx);
                    else
                        return lx.CompareTo(ly);
                case "System.Double":
                case "System.Nullable`1[System.Double]":
                    double dx = 0;
                    double dy = 0;
                    if (piX.GetValue(x, null) != null)
                        dx = Convert.ToDouble(piX.GetValue(x, null));
                    if (piX.GetValue(y, null) != null)
                        dy = Convert.ToDouble(piX.GetValue(y, null));
                    if (sortBy)
                        return dy.CompareTo(dx);
                    else
                        return dx.CompareTo(dy);
                case "System.String":
                    string strx = string.Empty;
                    string stry = string.Empty;
                    if (piX.GetValue(x, null) != null)
                        strx = piX.GetValue(x, null).ToString();
                    if (piX.GetValue(y, null) != null)
                        stry = piX.GetValue(y, null).ToString();
                    if (sortBy)
                        return stry.CompareTo(strx);
                    else
                        return strx.CompareTo(stry);
                case "System.DateTime":
                case "System.Nullable`1[System.DateTime]":
                    // Null dates count as the current time. A value that fails TryParse becomes
                    // DateTime.MinValue.
                    DateTime datex = DateTime.Now;
                    DateTime datey = DateTime.Now;
                    if (piX.GetValue(x, null) != null)
                        DateTime.TryParse(piX.GetValue(x, null).ToString(), out datex);
                    if (piX.GetValue(y, null) != null)
                        DateTime.TryParse(piX.GetValue(y, null).ToString(), out datey);
                    if (sortBy)
                        return datey.CompareTo(datex);
                    else
                        return datex.CompareTo(datey);

            }
            return 0;
        }

    }
}
