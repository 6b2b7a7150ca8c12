using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Service;
using Automation.Service.API;
using Automation.Service.Properties;
using Automation.Service.Rutine;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// The service's own classes, as OnStart and its timers join them, on a database of their own.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceTests.OwnDatabase>
    {
        public class OwnDatabase
        {
            public readonly string Name = Create();
        }

        static readonly string Service = Path.Combine(Root, "001_AutomationService/service.sh");

        static RunLog Reload(long runID)
        {
            using (var db = new AutomationDataContext())
            {
                return db.RunLogs.Single(m => m.RunID == runID);
            }
        }

        static void WaitFor(Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 5 && !done(); i++) System.Threading.Thread.Sleep(200);
            Assert.True(done());
        }

        [Fact]
        public void ServiceLaunchesRunsQueuedThroughItsApiWithItsRefreshedSettings()
        {
            string script = RunnerTests.Script("service.sh", "echo from-service\n");
            int taskID = RunnerTests.ExecTask("ServiceJob", script);
            int scheduleTaskID = RunnerTests.ScheduleTask(taskID, "service schedule", script, "s1");
            var settings = new SettingsService();
            string properties = settings.SetOptionJson(SettingStructure.Application.Column.PollingFrequencyMS, 1000, null);
            settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, settings.SetOptionJson(SettingStructure.Application.Column.MachineToRun, "OTHERBOX", properties));
            Run("bash", Service + " start", Root, 30);
            try
            {
                var factory = new ChannelFactory<IAutoService>(new BasicHttpBinding(), "http://127.0.0.1:8731/AutomationService/");
                IAutoService api = factory.CreateChannel();
                List<int> ids;
                using (var db = new AutomationDataContext())
                {
                    ids = db.TaskParameters.Where(m => m.TaskID == taskID).OrderBy(m => m.ListOrder).Select(m => m.ParameterID).ToList();
                }
                Assert.True(api.RunTask(taskID));
                Assert.True(api.RunTask(taskID, new[] { ids[0], ids[1] }, new object[] { script, "by-id" }));
                Assert.True(api.RunTask("ServiceJob", new[] { "script", "first" }, new object[] { script, "by-name" }));
                Assert.True(api.RunSchedule(scheduleTaskID));
                factory.Close();
                Func<List<RunLog>> runs = () => { using (var db = new AutomationDataContext()) return db.RunLogs.Where(m => m.TaskID == taskID).OrderBy(m => m.RunID).ToList(); };

                System.Threading.Thread.Sleep(4000);
                Assert.Equal(4, runs().Count(m => m.ProcessID == null));

                settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, settings.SetOptionJson(SettingStructure.Application.Column.MachineToRun, "", properties));
                WaitFor(() => runs().All(m => m.StatusID == (byte)StatusID.Completed), 60);
                var all = runs();
                Assert.All(all, m => Assert.NotNull(m.ProcessID));
                Assert.Contains("first = by-id", all[1].Output);
                Assert.Contains("first = by-name", all[2].Output);
                Assert.Contains("first = s1", all[3].Output);
                Assert.Contains("No parameters", all[0].Output);
                Assert.All(all.Skip(1), m => Assert.Contains("from-service", m.Output));
            }
            finally
            {
                Run("bash", Service + " stop", Root, 30);
                new SettingsService().DeleteSettingColumn(SettingSet.Application, 1, SettingStructure.Application.Column.AutomationServiceProperties);
            }
        }
   
        /// <summary>
        /// Finishes every pending run, so a test sees only the runs it queues.
        /// </summary>
        static void ClearQueue()
        {
            using (var db = new AutomationDataContext())
            {
                foreach (var log in db.RunLogs.Where(m => m.StatusID < (byte)StatusID.Failed)) log.StatusID = (byte)StatusID.Completed;
                db.SubmitChanges();
            }
        }

        static long Submit(int taskID, PriorityID priority, StatusID status = StatusID.Submitted)
        {
            using (var db = new AutomationDataContext())
            {
                var log = new RunLog { TaskID = taskID, PriorityID = (byte)priority, StatusID = (byte)status, QueueTime = DateTime.Now };
                db.RunLogs.InsertOnSubmit(log);
                db.SubmitChanges();
                System.Threading.Thread.Sleep(20);
                return log.RunID;
            }
        }

        static int Task(string name, bool pooled = false, int pools = 0, string machine = null)
        {
            string options = machine == null ? null : new SettingsService().SetOptionXML(SettingStructure.Task.Column.MachineToRun, machine, null);
            int taskID = AddTask(name, "service." + name, options, null);
            using (var db = new AutomationDataContext())
            {
                var task = db.Tasks.Single(m => m.TaskID == taskID);
                task.Pooled = pooled;
                task.PoolsCount = pools;
                db.SubmitChanges();
            }
            return taskID;
        }

        [Fact]
        public void ProcessManagerTakesHighPriorityFirstAndStopsPastTheLimit()
        {
            ClearQueue();
            int taskID = Task("Limited");
            long normal1 = Submit(taskID, PriorityID.Normal), normal2 = Submit(taskID, PriorityID.Normal), normal3 = Submit(taskID, PriorityID.Normal);
            long high = Submit(taskID, PriorityID.High);
            long queued = Submit(taskID, PriorityID.Low, StatusID.Queued);
            Settings.Default.MaxProcesses = 3;

            var taken = new ProcessManager().GetSubmittedTasks(1).Select(m => m.RunID).ToList();

            Assert.Equal(new[] { queued, high, normal1 }, taken);
            Assert.Equal(new[] { queued, high }, new ProcessManager().GetSubmittedTasks(3).Select(m => m.RunID).ToList());
        }

        [Fact]
        public void ProcessManagerKeepsPoolsAndMachines()
        {
            ClearQueue();
            Settings.Default.MaxProcesses = 10;
            int pooled = Task("Pooled", true, 1);
            Submit(pooled, PriorityID.Normal, StatusID.Running);
            long waiting = Submit(pooled, PriorityID.Normal);
            long high = Submit(pooled, PriorityID.High);
            long here = Submit(Task("Here", machine: " " + Environment.MachineName.ToLower() + " "), PriorityID.Normal);
            long elsewhere = Submit(Task("Elsewhere", machine: "OTHERBOX"), PriorityID.Normal);
            int anywhere = Task("Anywhere");
            long free = Submit(anywhere, PriorityID.Normal);

            Assert.Equal(new[] { high, here, free }, new ProcessManager().GetSubmittedTasks(0).Select(m => m.RunID).OrderBy(m => m).ToList());

            Settings.Default.MachineToRun = "OTHERBOX";
            try
            {
                Assert.Equal(new[] { here }, new ProcessManager().GetSubmittedTasks(0).Select(m => m.RunID).OrderBy(m => m).ToList());
            }
            finally
            {
                Settings.Default.MachineToRun = string.Empty;
            }
        }

        [Fact]
        public void LaunchStartsTaskExeAndFailsTheRunWhenItCannotStart()
        {
            ClearQueue();
            int taskID = RunnerTests.ExecTask("Launched", RunnerTests.Script("launched.sh", "echo launched\n"));
            long launched = Submit(taskID, PriorityID.Normal);
            string folder = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(RunnerFolder);
                var manager = new ProcessManager();
                manager.LaunchProcesses(manager.GetSubmittedTasks(manager.RunningProcesses));
                Assert.Equal((byte)StatusID.Running, Reload(launched).StatusID);
                WaitFor(() => manager.RunningProcesses == 0, 60);
                Assert.Equal((byte)StatusID.Completed, Reload(launched).StatusID);

                long failed = Submit(taskID, PriorityID.Normal);
                Directory.SetCurrentDirectory(Path.GetTempPath());
                var process = new AutoProcess(new TaskSubmitted { RunID = failed });
                process.Launch();
                Assert.True(process.ProcessNotStarted);
                var log = Reload(failed);
                Assert.Equal((byte)StatusID.Failed, log.StatusID);
                Assert.Contains("\nError: System.ComponentModel.Win32Exception", log.Output);
            }
            finally
            {
                Directory.SetCurrentDirectory(folder);
            }
        }
    }
}
