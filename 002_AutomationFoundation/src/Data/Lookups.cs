/*
 * Defines numeric lookup enumerations for parameter data types, schedules, settings and statuses,
 * plus the Lookups class that turns enums into ready-made lists of value and name pairs. Each list
 * is built once by a static initializer from Enum.GetValues, so its entries and names follow the
 * enum definitions and their ToString text.
 */
using System;

namespace Automation.Foundation.Data
{
    /// <summary>
    /// Values are not in declaration order; Bool is 1 and String is 8, so code must rely on the
    /// numbers, not positions.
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

    public enum ScheduleDayOrderID
    {
        first = 1,
        second,
        third,
        fourth,
        /// <summary>
        /// last is 5, following the four ordinal positions.
        /// </summary>
        last
    }

    public enum ScheduleDayTypeID
    {
        Monday = 1,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday,
        /// <summary>
        /// After the seven named days, 1 to 7, day is 8, weekday 9 and weekendDay 10.
        /// </summary>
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

namespace Automation.Foundation.Data
{
    using System.Collections.Generic;
    using System.Linq;

    public class StatusItem
    {
        public byte StatusID { get; set; }
        public string StatusName { get; set; }
    }

    public class PriorityItem
    {
        public byte PriorityID { get; set; }
        public string PriorityName { get; set; }
        public bool Default { get; set; }
        public bool Admin { get; set; }
    }

    public class RoleItem
    {
        public int RoleID { get; set; }
        public string RoleName { get; set; }
    }

    public class DataTypeItem
    {
        public int DataTypeID { get; set; }
        public string DataTypeName { get; set; }
    }

    public class LinkedScheduleEventItem
    {
        public int EventID { get; set; }
        public string Name { get; set; }
    }

    public class LookupItem
    {
        public int Value { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Display lists built from the enums; Normal is the default priority and only admins may
    /// pick the Admin priority.
    /// </summary>
    public static class Lookups
    {
        /// <summary>
        /// The byte cast holds because every StatusID value lies between 1 and 5.
        /// </summary>
        public static readonly List<StatusItem> Statuses = System.Enum.GetValues(typeof(StatusID)).Cast<StatusID>()
            .Select(m => new StatusItem { StatusID = (byte)m, StatusName = m.ToString() }).ToList();

        public static readonly List<PriorityItem> Priorities = System.Enum.GetValues(typeof(PriorityID)).Cast<PriorityID>()
            .Select(m => new PriorityItem { PriorityID = (byte)m, PriorityName = m.ToString(), Default = m == PriorityID.Normal, Admin = m == PriorityID.Admin }).ToList();

        public static readonly List<RoleItem> Roles = System.Enum.GetValues(typeof(RoleID)).Cast<RoleID>()
            .Select(m => new RoleItem { RoleID = (int)m, RoleName = m.ToString() }).ToList();

        /// <summary>
        /// Ordered by ID, so the list starts Bool (1), Short (2), Byte (3) and ends with
        /// EnvironmentVariable (12).
        /// </summary>
        public static readonly List<DataTypeItem> ParameterDataTypes = System.Enum.GetValues(typeof(ParameterDataTypeID)).Cast<ParameterDataTypeID>()
            .Select(m => new DataTypeItem { DataTypeID = (int)m, DataTypeName = m.ToString() }).OrderBy(m => m.DataTypeID).ToList();

        public static readonly List<LinkedScheduleEventItem> LinkedScheduleEvents = System.Enum.GetValues(typeof(LinkedScheduleEventID)).Cast<LinkedScheduleEventID>()
            .Select(m => new LinkedScheduleEventItem { EventID = (int)m, Name = m.ToString() }).ToList();

        /// <summary>
        /// Only the three text input controls are offered: TextBox (1), TextArea (5) and Secret
        /// (7).
        /// </summary>
        public static readonly List<LookupItem> TextModes = Items(typeof(InterfaceType)).Where(m => m.Value == (int)InterfaceType.TextBox || m.Value == (int)InterfaceType.TextArea || m.Value == (int)InterfaceType.Secret).ToList();
        public static readonly List<LookupItem> TaskTypes = Items(typeof(TaskType));
        public static readonly List<LookupItem> ScheduleTypes = Items(typeof(ScheduleTypeID));
        public static readonly List<LookupItem> ScheduleTimeTypes = Items(typeof(ScheduleTimeTypeID));
        public static readonly List<LookupItem> ScheduleDayOrders = Items(typeof(ScheduleDayOrderID));
        public static readonly List<LookupItem> ScheduleDayTypes = Items(typeof(ScheduleDayTypeID));

        /// <summary>
        /// Bytes and Complex values are stored in binary form, all others as XML.
        /// </summary>
        public static bool IsBinery(int dataTypeID)
        {
            // For example, 9 and 10 give true, while 8, String, gives false.
            return dataTypeID == (int)ParameterDataTypeID.Bytes || dataTypeID == (int)ParameterDataTypeID.Complex;
        }

        private static List<LookupItem> Items(System.Type enumType)
        {
            // Unboxing each value to int requires an int-based enum; every enum passed here is
            // declared without an underlying type, so each is int.
            return System.Enum.GetValues(enumType).Cast<object>().Select(m => new LookupItem { Value = (int)m, Name = m.ToString() }).ToList();
        }
    }
}
