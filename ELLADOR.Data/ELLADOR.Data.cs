/*
 * Holds a company's name, a start date, an end date and a VerInfo flag. It formats itself as a
 * fixed system title with the flag in parentheses.
 */
using System;
using ELLADOR.Data.Table;
using System.Windows;
using System.Windows.Threading;
using System.Timers;
using System.Data.SQLite;

namespace ELLADOR.Data
{
    class Company
    {
        private string name; public string Name { get { return name; } set { name = value; } }
        private DateTime start; public DateTime Start { get { return start; } set { start = value; } }
        private DateTime end; public DateTime End { get { return end; } set { end = value; } }
        private VerInfo flag; public VerInfo Flag { get { return flag; } set { flag = value; } }
        public override string ToString()
        {
            // Only Flag appears in the text; Name and the dates are left out.
            return "示例商业管理系统 - （" + Flag + "）";
        }
    }
}
