/*
 * Runs the automation service both as a started process and through its own classes. The first
 * test starts the service with its shell script, drives its API, and changes the settings the
 * running service reads. The other tests call ProcessManager, AutoProcess, SchedulesToRun and
 * UpdateTasks directly against the database through AutomationDataContext, with helpers from
 * TestEnvironment and RunnerTests. Settings.Default is static and shared by these tests, so a test
 * that points MachineToRun elsewhere puts it back in a finally block. ClearQueue runs first in the
 * queue tests, because GetSubmittedTasks sees every pending run in the database.
 */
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
            /// <summary>
            /// xUnit builds the fixture once, before the first test of this class, so Create runs
            /// exactly once for the whole class.
            /// </summary>
            public readonly string Name = Create();
        }

        /// <summary>
        /// The tests run this script with bash, passing "start" or "stop".
        /// </summary>
        static readonly string Service = Path.Combine(Root, "001_AutomationService/service.sh");

        [Fact]
        public void ServiceLaunchesRunsQueuedThroughItsApiWithItsRefreshedSettings()
        {
            string script = RunnerTests.Script("service.sh", "echo from-service\n");
            int taskID = RunnerTests.ExecTask("ServiceJob", script);
            // The schedule task's values are the script and "s1"; the fourth run checked below
            // must print "first = s1".
            int scheduleTaskID = RunnerTests.ScheduleTask(taskID, "service schedule", script, "s1");
            var settings = new SettingsService();
            // Builds the service properties JSON with a 1000 ms polling frequency, then adds
            // MachineToRun naming another machine. While that is set, the started service must not
            // give any run a process.
            string properties = settings.SetOptionJson(SettingStructure.Application.Column.PollingFrequencyMS, 1000, null);
            settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, settings.SetOptionJson(SettingStructure.Application.Column.MachineToRun, "OTHERBOX", properties));
            Run("bash", Service + " start", Root, 30);
            try
            {
                // The address and BasicHttpBinding must match the endpoint the started service
                // hosts, or CreateChannel's calls fail.
                var factory = new ChannelFactory<IAutoService>(new BasicHttpBinding(), "http://127.0.0.1:8731/AutomationService/");
                IAutoService api = factory.CreateChannel();
                List<int> ids;
                using (var db = new AutomationDataContext())
                {
                    // The parameter IDs in ListOrder order; ids[0] and ids[1] pair by position
                    // with the values script and "by-id" in the second RunTask call.
                    ids = db.TaskParameters.Where(m => m.TaskID == taskID).OrderBy(m => m.ListOrder).Select(m => m.ParameterID).ToList();
                }
                // Four runs queue in RunID order: one with no parameters, one with values by
                // parameter ID, one with values by parameter name, and one from the schedule task.
                Assert.True(api.RunTask(taskID));
                Assert.True(api.RunTask(taskID, new[] { ids[0], ids[1] }, new object[] { script, "by-id" }));
                Assert.True(api.RunTask("ServiceJob", new[] { "script", "first" }, new object[] { script, "by-name" }));
                Assert.True(api.RunSchedule(scheduleTaskID));
                factory.Close();
                // Each call opens a fresh context, so every poll reads the current rows instead of
                // entities cached by an earlier context.
                Func<List<RunLog>> runs = () => { using (var db = new AutomationDataContext()) return db.RunLogs.Where(m => m.TaskID == taskID).OrderBy(m => m.RunID).ToList(); };

                // Four seconds is four polling periods. None of the four runs may have a ProcessID
                // yet, because MachineToRun names another machine.
                System.Threading.Thread.Sleep(4000);
                Assert.Equal(4, runs().Count(m => m.ProcessID == null));

                // Clears MachineToRun while the service keeps running. The runs can only start if
                // the service reloads its properties.
                settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, settings.SetOptionJson(SettingStructure.Application.Column.MachineToRun, "", properties));
                WaitFor(() => runs().All(m => m.StatusID == (byte)StatusID.Completed), 60);
                var all = runs();
                Assert.All(all, m => Assert.NotNull(m.ProcessID));
                // all[] is in RunID order, so each index is the run queued by the matching API
                // call above.
                Assert.Contains("first = by-id", all[1].Output);
                Assert.Contains("first = by-name", all[2].Output);
                Assert.Contains("first = s1", all[3].Output);
                Assert.Contains("No parameters", all[0].Output);
                Assert.All(all.Skip(1), m => Assert.Contains("from-service", m.Output));
            }
            finally
            {
                // The stop and the settings deletion run even when an assertion fails, so no later
                // test finds the service running or restricted to another machine.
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
                // Every status below Failed counts as pending, so this depends on the order of the
                // StatusID values.
                foreach (var log in db.RunLogs.Where(m => m.StatusID < (byte)StatusID.Failed)) log.StatusID = (byte)StatusID.Completed;
                db.SubmitChanges();
            }
        }

        /// <summary>
        /// New runs default to Submitted; the queue tests pass Queued or Running to build other
        /// states.
        /// </summary>
        static long Submit(int taskID, PriorityID priority, StatusID status = StatusID.Submitted)
        {
            return AddRun(taskID, status, priority).RunID;
        }

        /// <summary>
        /// A task with a machine gets that machine as task-level option XML. Pooled and PoolsCount
        /// are set afterwards on the stored row, because AddTask does not take them.
        /// </summary>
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
        public void ProcessManagerTakesHighPriorityFirstAndHoldsTheLimit()
        {
            // MaxProcesses 2 with none running leaves two slots. The high run comes first, then
            // the oldest normal run; normal2 and normal3 wait.
            ClearQueue();
            int taskID = Task("Limited");
            long normal1 = Submit(taskID, PriorityID.Normal), normal2 = Submit(taskID, PriorityID.Normal), normal3 = Submit(taskID, PriorityID.Normal);
            long high = Submit(taskID, PriorityID.High);
            Settings.Default.MaxProcesses = 2;

            Assert.Equal(new[] { high, normal1 }, new ProcessManager().GetSubmittedTasks(0).Select(m => m.RunID).ToList());

            // With two processes running and a limit of two, the high run is still returned but no
            // normal one. Only normal runs are held to the free slots.
            Assert.Equal(new[] { high }, new ProcessManager().GetSubmittedTasks(2).Select(m => m.RunID).ToList());
            // A Queued run at Low priority comes before the High run. With one slot free, still no
            // normal run is returned.
            long queued = Submit(taskID, PriorityID.Low, StatusID.Queued);
            Assert.Equal(new[] { queued, high }, new ProcessManager().GetSubmittedTasks(1).Select(m => m.RunID).ToList());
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
            // The task's machine is this machine's name, lowercased and padded with spaces, so
            // matching must trim and ignore case.
            long here = Submit(Task("Here", machine: " " + Environment.MachineName.ToLower() + " "), PriorityID.Normal);
            long elsewhere = Submit(Task("Elsewhere", machine: "OTHERBOX"), PriorityID.Normal);
            int anywhere = Task("Anywhere");
            long free = Submit(anywhere, PriorityID.Normal);

            // The pooled task has one pool and one run already Running, so its normal run waits
            // but its high run is still returned. The run bound to another machine is left out.
            // The RunIDs are sorted because only the set is checked.
            Assert.Equal(new[] { high, here, free }, new ProcessManager().GetSubmittedTasks(0).Select(m => m.RunID).OrderBy(m => m).ToList());

            Settings.Default.MachineToRun = "OTHERBOX";
            try
            {
                // With the service-level MachineToRun pointing elsewhere, only the task naming
                // this machine is still taken. Tasks with no machine of their own, the high pooled
                // run included, follow the service setting.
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
            // The current directory belongs to the whole process, so it is saved here and restored
            // in finally for the other tests.
            string folder = Directory.GetCurrentDirectory();
            try
            {
                // From RunnerFolder the launched run can start its executable. From the temp
                // folder below it cannot.
                Directory.SetCurrentDirectory(RunnerFolder);
                var manager = new ProcessManager();
                // Passing RunningProcesses as the running count leaves every free slot to the one
                // submitted run.
                manager.LaunchProcesses(manager.GetSubmittedTasks(manager.RunningProcesses));
                Assert.Equal((byte)StatusID.Running, Reload(launched).StatusID);
                // RunningProcesses drops back to 0 once the launched process ends. The run is then
                // Completed.
                WaitFor(() => manager.RunningProcesses == 0, 60);
                Assert.Equal((byte)StatusID.Completed, Reload(launched).StatusID);

                long failed = Submit(taskID, PriorityID.Normal);
                Directory.SetCurrentDirectory(Path.GetTempPath());
                // AutoProcess is built with only the RunID. The failed start must set
                // ProcessNotStarted, mark the run Failed, and append the Win32Exception on a new
                // line of its output.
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
   
        /// <summary>
        /// A recurring schedule open all day since a week ago, every day, week or month, with a
        /// schedule task of its own; configure sets its trigger.
        /// </summary>
        static int AddSchedule(int taskID, Action<Schedule> configure, params object[] values)
        {
            // The values become the schedule task's parameter values, which SchedulesToRun copies
            // into the runs it queues.
            int scheduleTaskID = RunnerTests.ScheduleTask(taskID, "schedule task", values);
            using (var db = new AutomationDataContext())
            {
                // Defaults: Daily every 1 day, a window from midnight to 23:59:59 today, and a
                // start date seven days back. Configure then overrides any of them.
                var schedule = new Schedule
                {
                    ScheduleName = "trigger",
                    Recurring = true,
                    ScheduleTypeID = (byte)ScheduleTypeID.Daily,
                    RecursEvery = 1,
                    StartingAt = DateTime.Today,
                    EndingAt = DateTime.Today.AddDays(1).AddSeconds(-1),
                    StartDate = DateTime.Today.AddDays(-7),
                    OccursOnceTime = DateTime.Today,
                    Created = DateTime.Now
                };
                configure(schedule);
                // The TaskSchedule row ties the schedule to the schedule task, whose RunLogs Runs
                // reads back.
                schedule.TaskSchedules.Add(new TaskSchedule { ScheduleTaskID = scheduleTaskID });
                db.Schedules.InsertOnSubmit(schedule);
                db.SubmitChanges();
            }
            return scheduleTaskID;
        }

        static List<RunLog> Runs(int scheduleTaskID)
        {
            using (var db = new AutomationDataContext())
            {
                return db.RunLogs.Where(m => m.ScheduleTaskID == scheduleTaskID).ToList();
            }
        }

        /// <summary>
        /// An OccursOnceTime 30 seconds ago counts as due. One set five minutes ago does not.
        /// </summary>
        static Action<Schedule> OnceADay(Action<Schedule> more)
        {
            return s => { s.OccursOnceADay = true; s.OccursOnceTime = DateTime.Now.AddSeconds(-30); more(s); };
        }

        /// <summary>
        /// LastScheduleRun is moved back by sinceLastRun. An every-12-seconds trigger is due after
        /// 13 seconds but not after 7; 2 hours and 5 minutes behave the same way.
        /// </summary>
        static Action<Schedule> Every(ScheduleTimeTypeID unit, int number, TimeSpan sinceLastRun)
        {
            return s => { s.OccursEveryTimeTypeID = (byte)unit; s.OccursEveryNumber = number; s.LastScheduleRun = DateTime.Now - sinceLastRun; };
        }

        [Fact]
        public void SchedulesQueueRunsWhenTheirTriggerIsDue()
        {
            int taskID = RunnerTests.ExecTask("Scheduled", "unused");
            DateTime today = DateTime.Today;
            // DayOfWeek numbers Sunday as 0, so it is moved to 7 to give Monday 1 through Sunday
            // 7.
            int weekday = today.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)today.DayOfWeek;
            var due = new[]
            {
                AddSchedule(taskID, s => { s.Recurring = false; s.OnetimeAccuranceDatetime = DateTime.Now.AddMinutes(-1); }),
                AddSchedule(taskID, OnceADay(s => { })),
                AddSchedule(taskID, OnceADay(s => s.StartDate = null)),
                AddSchedule(taskID, OnceADay(s => { s.ScheduleTypeID = (byte)ScheduleTypeID.Weekly; typeof(Schedule).GetProperty(today.DayOfWeek.ToString()).SetValue(s, true); })),
                AddSchedule(taskID, OnceADay(s => { s.ScheduleTypeID = (byte)ScheduleTypeID.Monthly; s.DayOfMonth = (byte)today.Day; })),
                AddSchedule(taskID, OnceADay(s => { s.ScheduleTypeID = (byte)ScheduleTypeID.Monthly; s.TheDay = true; s.DayTypeID = (byte)weekday; s.DayOrderID = (byte)((today.Day - 1) / 7 + 1); })),
                AddSchedule(taskID, Every(ScheduleTimeTypeID.hour, 2, TimeSpan.FromHours(2))),
                AddSchedule(taskID, Every(ScheduleTimeTypeID.minute, 5, TimeSpan.FromMinutes(5))),
                AddSchedule(taskID, Every(ScheduleTimeTypeID.second, 12, TimeSpan.FromSeconds(13)))
            };
            var notDue = new[]
            {
                AddSchedule(taskID, s => { s.Recurring = false; s.OnetimeAccuranceDatetime = DateTime.Now.AddHours(1); }),
                AddSchedule(taskID, OnceADay(s => s.OccursOnceTime = DateTime.Now.AddMinutes(-5))),
                AddSchedule(taskID, OnceADay(s => s.ScheduleTypeID = (byte)ScheduleTypeID.Weekly)),
                AddSchedule(taskID, OnceADay(s => { s.ScheduleTypeID = (byte)ScheduleTypeID.Monthly; s.DayOfMonth = (byte)(today.Day % 28 + 1); })),
                AddSchedule(taskID, OnceADay(s => { s.ScheduleTypeID = (byte)ScheduleTypeID.Daily; s.RecursEvery = 2; s.StartDate = today.AddDays(-1); })),
                AddSchedule(taskID, Every(ScheduleTimeTypeID.hour, 2, TimeSpan.FromHours(1))),
                AddSchedule(taskID, Every(ScheduleTimeTypeID.minute, 5, TimeSpan.FromMinutes(3))),
                AddSchedule(taskID, Every(ScheduleTimeTypeID.second, 12, TimeSpan.FromSeconds(7)))
            };

            new SchedulesToRun().Update();

            Assert.All(due, id => Assert.Single(Runs(id)));
            Assert.All(notDue, id => Assert.Empty(Runs(id)));
            var run = Runs(due[0]).Single();
            Assert.Equal((byte)StatusID.Submitted, run.StatusID);
            Assert.True(run.Scheduled);

            // A second Update must not queue the one-time schedule or the once-a-day schedule
            // again.
            new SchedulesToRun().Update();
            Assert.Single(Runs(due[0]));
            Assert.Single(Runs(due[1]));
        }

        [Fact]
        public void ScheduledRunsGetTheirScheduleParameterValues()
        {
            string script = RunnerTests.Script("values.sh", "true\n");
            int taskID = RunnerTests.ExecTask("Valued", script);
            int first = AddSchedule(taskID, s => { s.Recurring = false; s.OnetimeAccuranceDatetime = DateTime.Now.AddMinutes(-1); }, script, "first-value");
            int second = AddSchedule(taskID, s => { s.Recurring = false; s.OnetimeAccuranceDatetime = DateTime.Now.AddMinutes(-1); }, script, "second-value");

            new SchedulesToRun().Update();

            using (var db = new AutomationDataContext())
            {
                // Reads the ParameterXml of the run's "first" parameter for each schedule task.
                // Each run must carry its own schedule's value.
                Func<int, string> value = id => db.RunParameters.Single(m => m.RunLog.ScheduleTaskID == id && m.TaskParameter.ObjectMemberName == "first").ParameterXml;
                Assert.Equal(Foundation.Common.Serialization.SerializeToString("first-value"), value(first));
                Assert.Equal(Foundation.Common.Serialization.SerializeToString("second-value"), value(second));
            }
        }

        [Fact]
        public void CleanupKeepsTheNewestRunsAndCancelsOrphans()
        {
            ClearQueue();
            int taskID = Task("Retained");
            int otherTask = Task("Other");
            var kept = new List<long>();
            for (int i = 0; i < 5; i++) kept.Add(Submit(taskID, PriorityID.Normal, StatusID.Completed));
            long other = Submit(otherTask, PriorityID.Normal, StatusID.Completed);
            using (var db = new AutomationDataContext())
            {
                // The command is formatted with 3, and it keeps the three newest runs of each
                // task. Of five runs the first two go, while the other task's single run stays.
                db.ExecuteCommand(string.Format(SettingsService.CleanUpRunLogCommand, 3));
                Assert.Equal(kept.Skip(2), db.RunLogs.Where(m => m.TaskID == taskID).Select(m => m.RunID).OrderBy(m => m).ToList());
                Assert.True(db.RunLogs.Any(m => m.RunID == other));
            }

            // A Running run whose ProcessID belongs to a process that has ended. CancelOrphanTaks
            // must fail it.
            long orphan = AddRun(taskID, StatusID.Running, processID: EndedProcessID()).RunID;
            long sleeping = QueueSleeper("Sleeping", 30);
            using (var runner = StartTask(sleeping, null, TaskHost.Value))
            {
                // The output line shows that the sleeping run has a live process, so it must
                // survive the orphan check.
                WaitFor(() => Reload(sleeping).Output?.Contains("Run executable") == true, 30);

                new UpdateTasks().CancelOrphanTaks();

                var canceled = Reload(orphan);
                Assert.Equal((byte)StatusID.Failed, canceled.StatusID);
                Assert.Contains("Task was canceled. Cannot find process for the task.", canceled.Output);
                Assert.Equal((byte)StatusID.Running, Reload(sleeping).StatusID);
                // The sleeper is killed here instead of waiting out its 30 seconds.
                runner.Kill();
            }
        }
    }
}
