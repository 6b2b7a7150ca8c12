/*
 * Holds the string names under which settings and option records are looked up, grouped by record
 * kind (application, task, run, parameter, scheduled task, install information, database), with a
 * nested Column class in each. A Default class adds starting values for some application settings.
 * All members are constants, so nothing here needs an instance or holds state.
 */
namespace Automation.Foundation.Data
{
    /// <summary>
    /// Names of the settings and option-record keys, one class per record kind.
    /// </summary>
    public class SettingStructure
    {
        /// <summary>
        /// Application-wide settings. PollingFrequencyMS, MaxProcesses and MachineToRun are spelt
        /// exactly like properties of the service's Settings class, which carries its own defaults
        /// for the first two (5000 and 10).
        /// </summary>
        public class Application
        {
            public class Column
            {
                /// <summary>
                /// Every value repeats its constant's name. Because these are const, each string is
                /// copied into every compiled caller, so a changed value reaches other assemblies
                /// only after they are rebuilt.
                /// </summary>
                public const string AccountSettings = "AccountSettings";
                public const string AutomationServiceProperties = "AutomationServiceProperties";
                public const string CustomImage = "CustomImage";
                public const string CustomImageContentType = "CustomImageContentType";
                public const string CustomTitle = "CustomTitle";
                public const string DesignSkin = "DesignSkin";
                public const string EmailDefaultFrom = "EmailDefaultFrom";
                public const string EmailDefaultTo = "EmailDefaultTo";
                public const string EmailDefaultToError = "EmailDefaultToError";
                public const string EmailFailureSubject = "EmailFailureSubject";
                public const string EmailFooter = "EmailFooter";
                public const string EmailSettings = "EmailSettings";
                public const string EmailStartSubject = "EmailStartSubject";
                public const string EmailSuccessSubject = "EmailSuccessSubject";
                public const string MachineToRun = "MachineToRun";
                public const string MaxProcesses = "MaxProcesses";
                public const string NoEmailNotifications = "NoEmailNotifications";
                public const string NoTaskLog = "NoTaskLog";
                public const string PollingFrequencyMS = "PollingFrequencyMS";
                public const string UseCustomImage = "UseCustomImage";
            }

            /// <summary>
            /// Starting values exist for only some of the columns above. The address, image,
            /// account, machine and process-count names have none in this class.
            /// </summary>
            public class Default
            {
                public const string DesignSkin = "Default";
                /// <summary>
                /// The three subjects hold the literal token [TaskName]; nothing in this class
                /// fills it in.
                /// </summary>
                public const string EmailStartSubject = "Task [TaskName] started";
                public const string EmailSuccessSubject = "Task [TaskName] completed";
                public const string EmailFailureSubject = "Task [TaskName] failed";
                public const string EmailFooter = "";
                /// <summary>
                /// This is the only non-string default: it is a bool, while the matching NoTaskLog
                /// column name is a string.
                /// </summary>
                public const bool NoTaskLog = false;
            }
        }

        /// <summary>
        /// Per-task options. AccountSettings, MachineToRun, NoTaskLog, EmailFooter and the three
        /// subject names have the same text as in Application, so the string alone cannot tell the
        /// two levels apart; only the class it is read from does.
        /// </summary>
        public class Task
        {
            public class Column
            {
                public const string AccountSettings = "AccountSettings";
                public const string ApiUrl = "ApiUrl";
                public const string CustomAccountSettings = "CustomAccountSettings";
                /// <summary>
                /// CustomEmailSubjects and CustomAccountSettings have no Application counterpart.
                /// </summary>
                public const string CustomEmailSubjects = "CustomEmailSubjects";
                public const string DefaultPriorityID = "DefaultPriorityID";
                public const string EmailFailureSubject = "EmailFailureSubject";
                public const string EmailFooter = "EmailFooter";
                public const string EmailStartSubject = "EmailStartSubject";
                public const string EmailSuccessSubject = "EmailSuccessSubject";
                public const string ExecutablePath = "ExecutablePath";
                public const string Input = "Input";
                public const string MachineToRun = "MachineToRun";
                public const string NoTaskLog = "NoTaskLog";
                public const string TaskFiles = "TaskFiles";
                public const string TaskTypeID = "TaskTypeID";
            }
        }

        public class Run
        {
            public class Column
            {
                /// <summary>
                /// Input has the same text here as in Task and ScheduleTask.
                /// </summary>
                public const string Input = "Input";
                public const string InputCacheKey = "InputCacheKey";
                public const string Output = "Output";
                public const string VariablesCacheKey = "VariablesCacheKey";
                public const string WaitingMachineMessage = "WaitingMachineMessage";
            }
        }

        public class Parameter
        {
            public class Column
            {
                public const string ParameterType = "ParameterType";
                public const string PickList = "PickList";
            }
        }

        public class ScheduleTask
        {
            public class Column
            {
                public const string Input = "Input";
                public const string LinkedSchedules = "LinkedSchedules";
                public const string Users = "Users";
            }
        }

        /// <summary>
        /// MachineName, OSVersion, ProcessorCount, Is64BitOperatingSystem, Is64BitProcess,
        /// UserDomainName, HasShutdownStarted, CurrentDirectory and Version share their spelling
        /// with System.Environment properties; the other names do not.
        /// </summary>
        public class InstallInfo
        {
            public class Column
            {
                public const string Activated = "Activated";
                public const string ActiveDate = "ActiveDate";
                public const string ActiveDays = "ActiveDays";
                public const string AddSubscription = "AddSubscription";
                public const string CurrentDirectory = "CurrentDirectory";
                public const string DaysLeft = "DaysLeft";
                public const string Error = "Error";
                public const string FromWhere = "FromWhere";
                public const string HasShutdownStarted = "HasShutdownStarted";
                public const string Is64BitOperatingSystem = "Is64BitOperatingSystem";
                public const string Is64BitProcess = "Is64BitProcess";
                public const string MachineName = "MachineName";
                public const string Message = "Message";
                public const string NewActiveDate = "NewActiveDate";
                public const string OSVersion = "OSVersion";
                public const string ProcessorCount = "ProcessorCount";
                public const string RegDate = "RegDate";
                public const string SubscriptionKey = "SubscriptionKey";
                public const string Token = "Token";
                public const string UniqueID = "UniqueID";
                public const string UserDomainName = "UserDomainName";
                public const string Version = "Version";
            }
        }

        public class Database
        {
            public class Column
            {
                public const string Server = "Server";
                /// <summary>
                /// A member named like its outer class Database is legal here because its direct
                /// container is Column, so it is written SettingStructure.Database.Column.Database.
                /// </summary>
                public const string Database = "Database";
                public const string Login = "Login";
                public const string Password = "Password";
            }
        }
    }
}
