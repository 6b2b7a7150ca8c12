namespace Automation.Foundation.Common
{
    /// <summary>
    ///   Datepart values for use with the DateDiff, DatePart, and DateAdd functions.
    /// </summary>
    /// <remarks>
    ///  Datepart values for use with the DateDiff, DatePart, and DateAdd functions.
    /// </remarks>
    public enum DateInterval
    {
        Day,
        DayOfYear,
        Hour,
        Minute,
        Month,
        Quarter,
        Second,
        Weekday,
        WeekOfYear,
        Year
    }
}
