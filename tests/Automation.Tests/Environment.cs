using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;

namespace Automation.Tests
{
    /// <summary>
    /// A fresh database on the SQL Server stand-in, set up as the web site's setup page does, the
    /// product's e-mail settings pointing at the SMTP stand-in, and the runner's folder.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        public static readonly string RunnerFolder = Path.Combine(Root, "007_TaskRunner/bin/Debug/net48");
        public static readonly string MailFolder = Environment.GetEnvironmentVariable("SMTP_DIR") ?? "/tmp/automation-smtp/mail";
        public const string From = "automation@example.test";
        public const string DefaultTo = "admin@example.test";
        static readonly Lazy<string> database = new Lazy<string>(Create);
        static readonly DateTime started = DateTime.Now.AddSeconds(-1);

        public static string Database { get { return database.Value; } }

        /// <summary>
        /// Creates a new database set up as the setup page does and points the product at it.
        /// </summary>
        public static string Create()
        {
            if (RegEdit.Read(SettingsService.KeyKey, true) == null)
            {
                TrialTests.Install("DP_TargetDir=/opt/automation/", "DP_ProductID={P1}");
            }
            string name = "AutomationTest" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            Run("bash", Path.Combine(Root, "stubs/SqlServer/start.sh") + " create-db " + name, Root, 60);
            new SettingsService().Save(new ConnectionData
            {
                Server = "127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSTUB_PORT") ?? "14330"),
                Database = name,
                Login = Environment.GetEnvironmentVariable("SQLSTUB_LOGIN") ?? "sa",
                Password = Encryption.ProtectString(Environment.GetEnvironmentVariable("SQLSTUB_PASSWORD") ?? "Secret1")
            });
            using (var db = new AutomationDataContext())
            {
                foreach (string script in new[] { "CreateDatabase.sql", "AddAdminTasksToDatabase.sql" })
                {
                    db.ExecuteCommand(File.ReadAllText(Path.Combine(Root, "003_AutomationInterface/scripts", script)).Replace("GO", string.Empty));
                }
            }
            var settings = new SettingsService();
            settings.SetSetting(SettingStructure.Application.Column.EmailSettings, new EmailSetting
            {
                Host = "127.0.0.1",
                Port = int.Parse(Environment.GetEnvironmentVariable("SMTP_PORT") ?? "2525"),
                Login = "automation",
                Password = Encryption.Encrypt("mail-secret", true)
            }, SettingKeyType.SMTP);
            settings.SetSetting(SettingStructure.Application.Column.EmailDefaultFrom, From, SettingKeyType.SMTP);
            settings.SetSetting(SettingStructure.Application.Column.EmailDefaultTo, DefaultTo, SettingKeyType.SMTP);
            return name;
        }

        public static void WaitFor(Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 5 && !done(); i++) System.Threading.Thread.Sleep(200);
            Xunit.Assert.True(done());
        }

        public static string Run(string file, string arguments, string folder, int seconds)
        {
            var info = new ProcessStartInfo(file, arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(seconds * 1000)) process.Kill();
                return output + error.Result;
            }
        }

        /// <summary>
        /// The Mono runtime under a name that starts with the runner's, as the service's start
        /// runs it, so that the product's process-name checks find the runs it starts.
        /// </summary>
        public static readonly Lazy<string> TaskHost = new Lazy<string>(() =>
        {
            string folder = Path.Combine(Path.GetTempPath(), "automation-tests");
            Directory.CreateDirectory(folder);
            string host = Path.Combine(folder, "TaskHost");
            if (!File.Exists(host)) Run("cp", "/usr/bin/mono-sgen " + host, folder, 30);
            return host;
        });

        /// <summary>
        /// Starts Task.exe for the run in the runner's folder and records its process as the
        /// service does; runtime names the Mono runtime that runs it.
        /// </summary>
        public static Process StartTask(long runID, string notify = null, string runtime = "mono", string registry = null)
        {
            var info = new ProcessStartInfo(runtime, "Task.exe " + runID + (notify == null ? string.Empty : " " + notify)) { WorkingDirectory = RunnerFolder, UseShellExecute = false, RedirectStandardOutput = true };
            if (registry != null) info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            var process = Process.Start(info);
            process.BeginOutputReadLine();
            using (var db = new AutomationDataContext())
            {
                var log = db.RunLogs.SingleOrDefault(m => m.RunID == runID);
                if (log != null)
                {
                    log.ProcessID = process.Id;
                    log.StartTime = DateTime.Now;
                    log.StatusID = (byte)StatusID.Running;
                    db.SubmitChanges();
                }
            }
            return process;
        }

        /// <summary>
        /// Runs the queued run as the service starts it, and returns its log row.
        /// </summary>
        public static RunLog RunTask(long runID, string notify = null, string registry = null)
        {
            using (var process = StartTask(runID, notify, TaskHost.Value, registry))
            {
                process.WaitForExit(120000);
            }
            return Reload(runID);
        }

        public static RunLog Reload(long runID)
        {
            using (var db = new AutomationDataContext())
            {
                return db.RunLogs.SingleOrDefault(m => m.RunID == runID);
            }
        }

        /// <summary>
        /// Adds a run row directly, as the interface's pages do; rows added one after another have
        /// distinct queue times.
        /// </summary>
        public static RunLog AddRun(int taskID, StatusID status, PriorityID priority = PriorityID.Normal, DateTime? queued = null, int? processID = null)
        {
            using (var db = new AutomationDataContext())
            {
                var log = new RunLog { TaskID = taskID, StatusID = (byte)status, PriorityID = (byte)priority, QueueTime = queued ?? DateTime.Now, ProcessID = processID };
                db.RunLogs.InsertOnSubmit(log);
                db.SubmitChanges();
                System.Threading.Thread.Sleep(20);
                return log;
            }
        }

        /// <summary>
        /// The ID of a process that has ended.
        /// </summary>
        public static int EndedProcessID()
        {
            using (var process = Process.Start("true"))
            {
                process.WaitForExit();
                return process.Id;
            }
        }

        /// <summary>
        /// Queues a run of an executable task that sleeps for the given seconds.
        /// </summary>
        public static long QueueSleeper(string name, int seconds)
        {
            var settings = new SettingsService();
            string options = settings.SetOptionXML(SettingStructure.Task.Column.TaskTypeID, 1, null);
            options = settings.SetOptionXML(SettingStructure.Task.Column.ExecutablePath, "/bin/sleep", options);
            return Queue(AddTask(name, "exec." + name, options, null, Parameter("seconds", ParameterDataTypeID.String)), seconds.ToString());
        }

        public static int TaskID(string contractName)
        {
            using (var db = new AutomationDataContext())
            {
                return db.Tasks.Single(m => m.ContractName == contractName).TaskID;
            }
        }

        /// <summary>
        /// Adds a task in the Tests category, as the Develop pages do: its options record, its
        /// parameters in order (member name, data type, interface type) and the users to notify.
        /// </summary>
        public static int AddTask(string name, string contractName, string taskOptionsXml, string optionsJson, params Tuple<string, ParameterDataTypeID, InterfaceType>[] parameters)
        {
            using (var db = new AutomationDataContext())
            {
                var category = db.TaskCategories.FirstOrDefault(m => m.CategoryName == "Tests") ?? new TaskCategory { CategoryName = "Tests" };
                var task = new Foundation.Data.Task { TaskName = name, ContractName = contractName, TaskOptionsXml = taskOptionsXml, OptionsJson = optionsJson, Created = DateTime.Now, TaskCategory = category };
                short order = 0;
                foreach (var parameter in parameters)
                {
                    task.TaskParameters.Add(new TaskParameter { ObjectMemberName = parameter.Item1, ParameterName = parameter.Item1, DataTypeID = (int)parameter.Item2, InterfaceTypeID = (short)parameter.Item3, ListOrder = order++ });
                }
                db.Tasks.InsertOnSubmit(task);
                db.SubmitChanges();
                return task.TaskID;
            }
        }

        public static Tuple<string, ParameterDataTypeID, InterfaceType> Parameter(string name, ParameterDataTypeID dataType, InterfaceType interfaceType = InterfaceType.TextBox)
        {
            return Tuple.Create(name, dataType, interfaceType);
        }

        /// <summary>
        /// Adds a user who is told of the task's start, success and failure.
        /// </summary>
        public static int AddTaskUser(int taskID, string email)
        {
            using (var db = new AutomationDataContext())
            {
                var user = new User { UserName = email.Split('@')[0], Email = email, Active = true };
                user.TaskUsers.Add(new TaskUser { TaskID = taskID, CanRun = true, NotifyOnStart = true, NotifyOnSuccess = true, NotifyOnFailure = true });
                db.Users.InsertOnSubmit(user);
                db.SubmitChanges();
                return user.UserID;
            }
        }

        /// <summary>
        /// Queues a run through the service API with the given parameter values, and returns its
        /// RunID.
        /// </summary>
        public static long Queue(int taskID, params object[] values)
        {
            int[] ids;
            using (var db = new AutomationDataContext())
            {
                ids = db.TaskParameters.Where(m => m.TaskID == taskID).OrderBy(m => m.ListOrder).Select(m => m.ParameterID).ToArray().Take(values.Length).ToArray();
            }
            if (!new Foundation.API.ServiceMethods().RunTask(taskID, ids, values)) throw new InvalidOperationException("not queued");
            return LastRun(taskID);
        }

        public static long LastRun(int taskID)
        {
            using (var db = new AutomationDataContext())
            {
                return db.RunLogs.Where(m => m.TaskID == taskID).Max(m => m.RunID);
            }
        }

        public static string RunOption(RunLog log, string key)
        {
            return new SettingsService().GetOptionJson<string>(key, log.OptionsJson);
        }

        /// <summary>
        /// The messages the SMTP stand-in stored during this test run whose subject holds the given text.
        /// </summary>
        public static List<string> Mails(string subject)
        {
            if (!Directory.Exists(MailFolder)) return new List<string>();
            return Directory.GetFiles(MailFolder, "*.eml").Where(m => File.GetLastWriteTime(m) >= started).Select(File.ReadAllText)
                .Where(m => m.Split('\n').Any(l => l.StartsWith("Subject:") && l.Contains(subject))).ToList();
        }
    }
}
