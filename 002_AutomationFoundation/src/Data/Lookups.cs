using System;

namespace Automation.Foundation.Data
{
    /// <summary>
    /// Declared out of numeric order; the numbers, not the order, are what matter.
    /// </summary>
    public enum ParameterDataTypeID
    {
        String = 8,
        Int = 6,
        Long = 7,
        Double = 5,
        Datetime = 4,
        Bool = 1,
        Short = 2,
        Byte = 3,
        Bytes = 9,
        Complex = 10,
        HttpHeader = 11,
        EnvironmentVariable = 12
    }

    /// <summary>
    /// Numbered from 1; last follows fourth as 5.
    /// </summary>
    public enum ScheduleDayOrderID
    {
        first = 1,
        second,
        third,
        fourth,
        last
    }

    /// <summary>
    /// Days are numbered from Monday as 1, unlike DayOfWeek, where Sunday is 0; 8 to 10 name groups
    /// of days.
    /// </summary>
    public enum ScheduleDayTypeID
    {
        Monday = 1,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday,
        day,
        weekday,
        weekendDay
    }

    public enum ScheduleTimeTypeID
    {
        hour = 1,
        minute,
        second
    }

    /// <summary>
    /// Numbered from 1.
    /// </summary>
    public enum ScheduleTypeID
    {
        Daily = 1,
        Weekly,
        Monthly
    }

    public enum SettingKeyType
    {
        General = 1,
        SMTP,
        Design,
        EmailSubject,
        TaskInfo,
        Account
    }

    /// <summary>
    /// Task is 2; MissingTask reads task files from this set.
    /// </summary>
    public enum SettingSet
    {
        Application = 1,
        Task,
        User,
        Parameter,
        ScheduleTask
    }

    public enum StatusID
    {
        Submitted = 1,
        Queued,
        Running,
        Failed,
        Completed
    }
}
