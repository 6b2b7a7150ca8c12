using System;

namespace Automation.Foundation.Common
{
    /// <summary>
    /// Date arithmetic in Visual Basic's terms: DateDiff counts the interval boundaries crossed.
    /// </summary>
    public class DateAndTime
    {
        public static int DateDiff(DateInterval interval, DateTime date1, DateTime date2)
        {
            var vbInterval = (Microsoft.VisualBasic.DateInterval)Enum.Parse(typeof(Microsoft.VisualBasic.DateInterval), interval.ToString());
            return (int)Microsoft.VisualBasic.DateAndTime.DateDiff(vbInterval, date1, date2);
        }
    }
}
