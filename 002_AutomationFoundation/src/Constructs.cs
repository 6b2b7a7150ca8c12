/*
 * Plain data shapes passed between scheduling, task-running and settings code: queued runs,
 * parameter values, schedule users and links, and connection, email, run-account and HTTP
 * settings. Alongside them sit an exception whose message is fixed and a small timer that records
 * two wall-clock instants and subtracts them. None of the shapes check their values; they only
 * carry them.
 */
using System;
using System.Web.Script.Serialization;
using System.Data;
using Automation.Foundation.Data;
using System.Net.Mail;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Net.Http;

namespace Automation.Foundation
{
    public class CheckInfo
    {
        public int Left { get; set; }
        public DateTime? ActiveDate { get; set; }
        public string RegCode { get; set; }
        public DateTime RegDate { get; set; }
        public string Message { get; set; }
        public string MesageColor { get; set; }
        public bool Activated { get; set; }
        public string Token { get; set; }
    }

    public class TaskSubmitted
    {
        public long RunID { get; set; }
        public byte PriorityID { get; set; }
        public string ContractName { get; set; }
        public DateTime QueueTime { get; set; }
    }

    /// <summary>
    /// Value is typed object, so readers must cast it to the parameter's actual type.
    /// </summary>
    public class ParameterItem
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool Default { get; set; }
        public int ListOrder { get; set; }
    }

    public class ScheduleTaskUser
    {
        public int UserID { get; set; }
        public bool CanRun { get; set; }
        public bool NotifyOnStart { get; set; }
        public bool NotifyOnSuccess { get; set; }
        public bool NotifyOnFailure { get; set; }
    }

    public class ScheduleTaskLinkedSchedule
    {
        public int LinkedScheduleTaskID { get; set; }
        public int EventID { get; set; }
    }

    public class ScheduleLinkedSchedule
    {
        public int LinkedScheduleTaskID { get; set; }
        public string EventName { get; set; }
        public string ScheduleName { get; set; }
        public string ScheduleCategory { get; set; }
        public string ScheduleTask { get; set; }
    }

    public class ScheduleUser
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public bool CanRun { get; set; }
        public bool NotifyOnStart { get; set; }
        public bool NotifyOnSuccess { get; set; }
        public bool NotifyOnFailure { get; set; }
    }

    public class LinkedScheduleEvent
    {
        public int EventID { get; set; }
        public string Name { get; set; }
    }

    public class ScheduleItem
    {
        public int ScheduleTaskID { get; set; }
        public string ScheduleTaskName { get; set; }
        public int UserCount { get; set; }
        public int LinkedScheduleCount { get; set; }
        public DateTime? LastScheduleRun { get; set; }
        public bool Enabled { get; set; }
        public string UserName { get; set; }
        public string InputName { get; set; }
    }

    public class TriggerItem
    {
        public int ScheduleID { get; set; }
        public string TriggerName { get; set; }
        public string TriggerDescription { get; set; }
    }

    /// <summary>
    /// Password and CompactPassword are byte arrays, so copying this struct copies the array
    /// references and both copies see the same bytes.
    /// </summary>
    [Serializable]
    public struct ConnectionData
    {
        public string Server { get; set; }
        public string Database { get; set; }
        public string Login { get; set; }
        public byte[] Password { get; set; }
        public byte DbType { get; set; }
        public string LocalDBFilePath { get; set; }
        public string CompactFilePath { get; set; }
        public byte[] CompactPassword { get; set; }
    }

    [Serializable]
    public struct DevInterface
    {
        public int port { get; set; }
    }

    [Serializable]
    public struct CustomImage
    {
        public bool custom { get; set; }
        public string path { get; set; }
    }

    public class DataParameter
    {
        public bool Required { get; set; }
        public int ParameterID { get; set; }
        public string Value { get; set; }
        public byte[] ValueBytes { get; set; }
    }

    public class ObjectParameter
    {
        public string ParameterName { get; set; }
        public string ObjectMemberName { get; set; }
        public string ParameterXml { get; set; }
        public byte[] ParameterBinery { get; set; }
        public bool Binary { get; set; }
        public int DataTypeID { get; set; }
        public short InterfaceTypeID { get; set; }
    }

    /// <summary>
    /// Unlike the connection structs above, this one is not marked Serializable, so binary
    /// serialization of it fails.
    /// </summary>
    public struct EmailSetting
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public bool PasswordEncrypt { get; set; }
        public bool DefaultNetworkCredentials { get; set; }
        public bool EnableSsl { get; set; }
        public int Timeout { get; set; }
        public string Domain { get; set; }
    }

    public struct RunAccountSetting
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
    }

    public struct HttpHeader
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public struct ExeArguments
    {
        public string Value { get; set; }
        public bool IsSecret { get; set; }
    }

    /// <summary>
    /// Message is overridden with a constant, and only the parameterless constructor exists, so
    /// every instance reports the same text.
    /// </summary>
    public class EmailParameterException : Exception
    {
        public override string Message
        {
            get { return "Send Email Message has invalid parameters"; }
        }
    }

    /// <summary>
    /// Measures elapsed time between StartCounter and EndCounter using local DateTime.Now, so a
    /// clock or daylight-saving change between the two calls alters the result.
    /// </summary>
    public class TimeCounter
    {
        /// <summary>
        /// Both instants stay at DateTime.MinValue until their method is called.
        /// </summary>
        DateTime start;
        DateTime end;

        public void StartCounter()
        {
            start = System.DateTime.Now;
        }

        public void EndCounter()
        {
            end = System.DateTime.Now;
        }

        public DateTime StartTime
        {
            get
            {
                return start;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return end;
            }
        }

        /// <summary>
        /// Computed on each read as end minus start: a start of 10:00:00 and an end of 10:00:03
        /// give 3 seconds. If EndCounter has not run yet, end is MinValue and the span is negative.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                return end - start;
            }
        }

    }
}
