/*
 * Exercises the built-in admin tasks end to end, each test prepares rows or files, queues one
 * admin task, runs it with RunTask and checks the returned log's StatusID and Output. It then
 * checks what the task changed on disk, in the run log or among running processes. Every test
 * reads the shared Database from TestEnvironment in the constructor. Two helpers read Linux /proc
 * stat files to list a process's direct children and to tell whether a process still runs, which
 * the kill test needs to see that the whole tree ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// The admin tasks that the setup scripts register, each run as the service starts it.
    /// </summary>
    public class AdminTaskTests
    {
        public AdminTaskTests()
        {
            // xUnit creates a new instance for every test, so this check runs before each one and
            // stops it early when Database is null.
            Assert.NotNull(Database);
        }

        /// <summary>
        /// Resolves the task ID from its contract name and queues a run with the values filling the
        /// task's parameters in order; the long it returns is the run ID that RunTask takes.
        /// </summary>
        static long Queue(string contractName, params object[] values)
        {
            return TestEnvironment.Queue(TaskID(contractName), values);
        }

        [Fact]
        public void TaskLoadWritesOneFileIntoAddIns()
        {
            int taskID = TaskID("0b8682a8-de76-4386-8f96-682301121e6f");
            // The three values are, in order, the file bytes, the file name and the sub directory
            // under AddIns; ParameterID stays 0 here and is filled from the database just below.
            var parameters = new List<DataParameter>
            {
                new DataParameter { ParameterID = 0, ValueBytes = Serialization.SerializeToBinary(new byte[] { 1, 2, 3 }) },
                new DataParameter { ParameterID = 0, Value = Serialization.SerializeToString("notes.bin") },
                new DataParameter { ParameterID = 0, Value = Serialization.SerializeToString("docs") }
            };
            using (var db = new AutomationDataContext())
            {
                // Takes the task's parameter IDs in ListOrder, leaving out categoryName, so the
                // i-th ID is matched to the i-th value above by position rather than by name.
                var ids = db.TaskParameters.Where(m => m.TaskID == taskID && m.ObjectMemberName != "categoryName").OrderBy(m => m.ListOrder).Select(m => m.ParameterID).ToList();
                for (int i = 0; i < ids.Count; i++) parameters[i].ParameterID = ids[i];
            }
            // Bytes 1,2,3 with name notes.bin and sub directory docs are expected to land at
            // AddIns/docs/notes.bin under the runner folder.
            string file = Path.Combine(RunnerFolder, "AddIns/docs/notes.bin");

            // Adds the run directly at admin priority with no comment and the prepared list, then
            // runs it.
            var log = RunTask(new Tasks().Add(taskID, (byte)PriorityID.Admin, null, parameters));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
            // Removes the docs folder and its file so nothing from the first run is left behind.
            Directory.Delete(Path.GetDirectoryName(file), true);

            // The same list is reused with only the sub directory changed to one that climbs out
            // of AddIns with .., which the task must refuse with a failed status.
            parameters[2].Value = Serialization.SerializeToString("../outside");
            log = RunTask(new Tasks().Add(taskID, (byte)PriorityID.Admin, null, parameters));

            Assert.Equal((byte)StatusID.Failed, log.StatusID);
            Assert.Contains("Sub directory is outside of the AddIns directory: ../outside", log.Output);
        }

        [Fact]
        public void LogCleanupDeletesFinishedRunsOlderThanTheDays()
        {
            int taskID = TaskID("Automation.Foundation.AdminTasks.LogCleanup");
            // Adds three runs of the cleanup task itself: a completed run 40 days old, a
            // still-queued run of the same age and a failed run 10 days old.
            var old = AddRun(taskID, StatusID.Completed, queued: DateTime.Now.AddDays(-40));
            var oldRunning = AddRun(taskID, StatusID.Queued, queued: DateTime.Now.AddDays(-40));
            var recent = AddRun(taskID, StatusID.Failed, queued: DateTime.Now.AddDays(-10));

            // The single value 30 is the age limit in days; only the completed 40-day run is both
            // older and finished, so exactly one record goes, while the still-queued one stays
            // because it isn't finished and the 10-day one because it is newer.
            var log = RunTask(Queue("Automation.Foundation.AdminTasks.LogCleanup", 30));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("1 records from history log were deleted", log.Output);
            Assert.Null(Reload(old.RunID));
            Assert.NotNull(Reload(oldRunning.RunID));
            Assert.NotNull(Reload(recent.RunID));
        }

        static IEnumerable<int> Children(int pid)
        {
            // Scans every /proc entry whose name starts with a digit, that is one folder per
            // process, and yields those whose parent PID equals pid; grandchildren are not
            // returned.
            foreach (string stat in Directory.GetDirectories("/proc").Where(m => char.IsDigit(Path.GetFileName(m)[0])).Select(m => Path.Combine(m, "stat")))
            {
                string text;
                // A process can exit between listing and reading, so a failed read skips that
                // entry instead of ending the scan.
                try { text = File.ReadAllText(stat); } catch (IOException) { continue; }
                // The command name in parentheses may hold spaces or parentheses itself, so
                // splitting starts two characters after the last ')'; fields[0] is then the state
                // and fields[1] the parent PID, e.g. "123 (sh) S 45 ..." gives S and 45.
                string[] fields = text.Substring(text.LastIndexOf(')') + 2).Split(' ');
                // The child's PID is the name of the /proc folder holding the stat file.
                if (int.Parse(fields[1]) == pid) yield return int.Parse(Path.GetFileName(Path.GetDirectoryName(stat)));
            }
        }

        /// <summary>
        /// A process ended but not yet reaped (state Z) counts as ended.
        /// </summary>
        static bool Alive(int pid)
        {
            try
            {
                // A missing /proc entry makes the read throw an IOException, which the catch turns
                // into false.
                string stat = File.ReadAllText("/proc/" + pid + "/stat");
                // Two characters past the last ')' skips the parenthesis and the following space
                // and lands on the state letter.
                return stat[stat.LastIndexOf(')') + 2] != 'Z';
            }
            catch (IOException)
            {
                return false;
            }
        }

        [Fact]
        public void KillRunningTaskEndsTheRunsProcessTree()
        {
            long runID = QueueSleeper("Sleeper", 120);
            // StartTask launches the runner for the queued run and returns its Process, whose Id
            // the kill task's output must name.
            var runner = StartTask(runID, null, TaskHost.Value);
            List<int> tree = new List<int>();
            // Polls up to 100 times at 200 ms, about 20 seconds, for a direct child of the runner
            // whose command line starts with /bin/sleep; the loop ends as soon as one is found.
            for (int i = 0; i < 100 && tree.Count == 0; i++)
            {
                System.Threading.Thread.Sleep(200);
                tree = Children(runner.Id).Where(m => File.ReadAllText("/proc/" + m + "/cmdline").StartsWith("/bin/sleep")).ToList();
            }
            Assert.NotEmpty(tree);

            // The kill task takes the sleeping run's ID as its only value.
            var log = RunTask(Queue(SettingsService.KillRunningTaskContractName, runID));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("Process with ID " + runner.Id + " was ended", log.Output);
            // The runner must exit within 10 seconds and its sleep child must also be gone, so the
            // kill has to reach the child and not only the runner.
            Assert.True(runner.WaitForExit(10000));
            Assert.False(Alive(tree.Single()));
            var killed = Reload(runID);
            Assert.Equal((byte)StatusID.Failed, killed.StatusID);
            // The killed run ends as failed, and its output ends with the same ended-process line
            // appended after <br/>.
            Assert.EndsWith("<br/>Process with ID " + runner.Id + " was ended", killed.Output);
        }

        [Fact]
        public void DeleteOrphansFailsRunsWithoutAProcess()
        {
            // Adds a record in Running state whose process ID the test expects no live process to
            // have.
            var orphan = AddRun(TaskID("Automation.Foundation.AdminTasks.DeleteOrphans"), StatusID.Running, processID: EndedProcessID());

            var log = RunTask(Queue("Automation.Foundation.AdminTasks.DeleteOrphans"));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("Found orphan task with run_id: " + orphan.RunID + " and no process. Status has been set to Failed", log.Output);
            // The cleanup's own run is running while it scans, so its ID must not be reported; the
            // trailing space keeps a longer ID with the same prefix from matching.
            Assert.DoesNotContain("Found orphan task with run_id: " + log.RunID + " ", log.Output);
            var failed = Reload(orphan.RunID);
            Assert.Equal((byte)StatusID.Failed, failed.StatusID);
            Assert.Contains("Task canceled. Cannot find process for the task.", failed.Output);
        }

        [Fact]
        public void ProductActivationIsRefusedWithoutTheActivationService()
        {
            // Queues the subscription task with one key; with no activation service reachable the
            // run is expected to fail with the connection hint below.
            var log = RunTask(Queue(SettingsService.ProductSubscriptionContractName, "KEY-0001"));

            Assert.Equal((byte)StatusID.Failed, log.StatusID);
            Assert.Contains("Product current status:<BR/>Your activation period will expire in 60 days.", log.Output);
            Assert.Contains("Please check Internet connection or Firewall settings to open inbound/outbound for port 80,443", log.Output);
            CheckInfo info;
            // Check returns false while info still reports 60 days left.
            Assert.False(Product.Check(out info));
            Assert.Equal(60, info.Left);
        }
    }
}
