/*
 * Drives the Running and History pages through a Browser against the shared Site fixture, then
 * checks what their kill, restart and details actions change in the database. Runs are queued with
 * the TestEnvironment helpers. They are then either picked up by the service that the service
 * script starts, or carried out with RunTask, and each assertion reads rows back through a fresh
 * AutomationDataContext. Settings and connection data that a test changes are put back in finally
 * blocks, because later tests in the same fixture share that database.
 */
using System;
using System.IO;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// Running tasks and History through HTTP, on runs the service and the runner carry out.
    /// </summary>
    public class WebRunningHistoryTests : IClassFixture<WebRunningHistoryTests.Site>
    {
        /// <summary>
        /// Fixture shared by this class and by WebScheduleTests: one database and two accounts, an
        /// admin and a plain user, that the Browser instances log in as.
        /// </summary>
        public class Site : WebSite
        {
            /// <summary>
            /// Field initializers run before the constructor body, so Create has already made the
            /// database when the accounts are added below.
            /// </summary>
            public readonly string Name = Create();

            public Site()
            {
                // The roles decide what the pages show: the admin sees every task, while the plain
                // user's view in the grant test depends on TaskUser rows.
                WebSetupTests.AddUser("alice", RoleID.Admin);
                WebSetupTests.AddUser("bob", RoleID.User);
            }
        }

        /// <summary>
        /// Script that starts and stops the automation service; only the first test needs the
        /// service running.
        /// </summary>
        static readonly string Service = Path.Combine(Root, "001_AutomationService/service.sh");

        /// <summary>
        /// Finds a user's ID by exact user name; Single throws if the name is missing or appears
        /// twice.
        /// </summary>
        static int UserID(string name)
        {
            using (var db = new AutomationDataContext()) return db.Users.Single(m => m.UserName == name).UserID;
        }

        [Fact]
        public void RunningListsTheRunsWithDetailsAndKillEndsOne()
        {
            // Saves a 1000 ms polling interval so the service notices queued runs quickly; the
            // finally block deletes the whole property column rather than restoring an earlier
            // value.
            var settings = new SettingsService();
            settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, settings.SetOptionJson(SettingStructure.Application.Column.PollingFrequencyMS, 1000, null));
            // The 120 given to QueueSleeper is the value the details page is later expected to
            // show.
            long sleeper = QueueSleeper("WebSleeper", 120);
            using (var db = new AutomationDataContext())
            {
                // Limits the task to one pool slot before the service starts, so the second run
                // added below is expected to stay waiting while the first one runs.
                var task = db.RunLogs.Single(m => m.RunID == sleeper).Task;
                task.Pooled = true;
                task.PoolsCount = 1;
                db.SubmitChanges();
            }
            var alice = new Browser("alice");
            alice.Get("/Pages/Running/Tasks.aspx");
            // Row finds the row holding the given text and returns the named control in it, or
            // null when there is none; before the service starts, the run is listed as Submitted.
            Assert.NotNull(alice.Row(sleeper.ToString(), "ibOpenTaskDetails"));
            Assert.Contains(">Submitted<", alice.Html);

            // The 30 is the time limit for the start script; the service is stopped in finally
            // whatever the test outcome.
            Run("bash", Service + " start", Root, 30);
            try
            {
                // Polls for up to 30 seconds; Reload reads the run's current row on each try.
                WaitFor(() => Reload(sleeper).StatusID == (byte)StatusID.Running, 30);
                // A second Submitted run of the same task, which the details page's kill action is
                // expected to remove.
                long waiting = AddRun(Reload(sleeper).TaskID, StatusID.Submitted).RunID;
                alice.Click("btnRefresh");
                Assert.Contains(">Running<", alice.Html);
                Assert.NotNull(alice.Row(waiting.ToString(), "ibOpenTaskDetails"));

                // The details button answers with script that opens the details window, with
                // canKill=true in its URL and the ampersand HTML-encoded in the response.
                alice.PostBack(alice.Row(sleeper.ToString(), "ibOpenTaskDetails"));
                Assert.Contains("/pages/history/TaskDetails.aspx?run_id=" + sleeper + "&amp;canKill=true", alice.Html);
                // A separate Browser stands for the popup and loads the URL that this script would
                // open.
                var popup = new Browser("alice");
                popup.Get("/pages/history/TaskDetails.aspx?run_id=" + sleeper + "&canKill=true");
                Assert.Contains(">120<", popup.Html);
                // Killing from the sleeper's details page ends with the close script, and
                // afterwards the waiting run has no row at all.
                popup.PostBack("lbKillSubmittedTask");
                Assert.Contains("CloseOnSubmit()", popup.Html);
                using (var db = new AutomationDataContext()) Assert.False(db.RunLogs.Any(m => m.RunID == waiting));

                alice.Get("/Pages/Running/Tasks.aspx");
                // The list's own kill button stops the running sleeper; the run is expected to end
                // Failed within 60 seconds, since the service has to act on it.
                alice.PostBack(alice.Row(sleeper.ToString(), "ibKill"));
                WaitFor(() => Reload(sleeper).StatusID == (byte)StatusID.Failed, 60);
                alice.Click("btnRefresh");
                // Once failed, the run is no longer listed among running tasks.
                Assert.Null(alice.Row(sleeper.ToString(), "ibOpenTaskDetails"));
            }
            finally
            {
                Run("bash", Service + " stop", Root, 30);
                settings.DeleteSettingColumn(SettingSet.Application, 1, SettingStructure.Application.Column.AutomationServiceProperties);
            }
        }

        [Fact]
        public void HistoryListsFinishedRunsRestartsOneAndShowsItsInputAndOutput()
        {
            // ExecTask makes the task, and each Queue call gives it a run with its own script and
            // arguments.
            int taskID = RunnerTests.ExecTask("WebHistory", null);
            // The script writes a line to the output file and echoes markup to stdout, and the run
            // carries a secret value, so the details page can be checked for masking and encoding.
            long done = Queue(taskID, RunnerTests.Script("web-ok.sh", "echo result-line > \"$OUTPUT_FILE_PATH\"\necho '<b>loud</b>'\n"), "x", "s3cret");
            RunTask(done);
            // This script writes only to stderr, and the assertion below records that such a run
            // ends Failed.
            long failed = Queue(taskID, RunnerTests.Script("web-bad.sh", "echo broken >&2\n"), "y");
            RunTask(failed);
            Assert.Equal((byte)StatusID.Failed, Reload(failed).StatusID);

            var alice = new Browser("alice");
            alice.Get("/Pages/History/Log.aspx");
            // The task is picked from the options that the category postback returns, so the two
            // postbacks must come in this order.
            alice.PostBack("rcbCategory", "", "rcbCategory", alice.Option("rcbCategory", "Tests"));
            alice.PostBack("rcbTask", "", "rcbTask", alice.Option("rcbTask", "WebHistory"));
            // Newer runs come first: the failed run was queued later, so it must appear earlier in
            // the HTML than the completed one.
            Assert.True(alice.Html.IndexOf(">" + failed + "<") < alice.Html.IndexOf(">" + done + "<"));
            Assert.Contains(">Completed<", alice.Html);

            // A fresh browser that loads the log with no filter postbacks still finds the
            // completed run's row.
            var again = new Browser("alice");
            again.Get("/Pages/History/Log.aspx");
            Assert.NotNull(again.Row(done.ToString(), "ibOpenTaskDetails"));

            var popup = new Browser("alice");
            popup.Get("/pages/history/TaskDetails.aspx?run_id=" + done + "&canRestart=true");
            // The secret parameter is shown only as asterisks, and the script's markup output is
            // HTML-encoded instead of rendered.
            Assert.Contains("**********", popup.Html);
            Assert.DoesNotContain("s3cret", popup.Html);
            Assert.Contains("&lt;b&gt;loud&lt;/b&gt;", popup.Html);
            // Opening the output takes two steps: the popup's postback emits a call carrying run
            // ID and command name, and the parent page's RadAjaxManager postback with that same
            // argument returns the RunInputOutput URL.
            popup.PostBack("lbOpenOutput");
            Assert.Contains("OpenRunInputOutput('" + done + "_OpenOutput')", popup.Html);
            again.PostBack("RadAjaxManager1", done + "_OpenOutput");
            Assert.Contains("/pages/History/RunInputOutput.aspx?run_id=" + done + "&amp;command_name=OpenOutput", again.Html);
            popup.Get("/pages/History/RunInputOutput.aspx?run_id=" + done + "&command_name=OpenOutput");
            Assert.Contains("result-line", popup.Html);
            // The input view is expected to show the line that the task's input holds.
            popup.Get("/pages/History/RunInputOutput.aspx?run_id=" + done + "&command_name=OpenInput");
            Assert.Contains("line from the task input", popup.Html);

            popup.Get("/pages/history/TaskDetails.aspx?run_id=" + failed + "&canRestart=true");
            // Restart sets the failed run back to Submitted and puts a message starting with
            // Restarted at the head of its Output.
            popup.PostBack("lbRestart");
            Assert.Equal((byte)StatusID.Submitted, Reload(failed).StatusID);
            Assert.StartsWith("Restarted", Reload(failed).Output);
        }

        [Fact]
        public void UsersWithoutARoleSeeOnlyGrantedTasksAndMayRestartOnlyWhatTheyCanRun()
        {
            // Two tasks with no options or input; the plain user is granted only the first.
            int granted = AddTask("Granted", "web.granted", null, null), hidden = AddTask("Hidden", "web.hidden", null, null);
            long run = AddRun(granted, StatusID.Failed).RunID;
            using (var db = new AutomationDataContext())
            {
                // CanRun false lets the user see the task's runs but not restart them.
                db.TaskUsers.InsertOnSubmit(new TaskUser { TaskID = granted, UserID = UserID("bob"), CanRun = false });
                db.SubmitChanges();
            }
            var bob = new Browser("bob");
            bob.Get("/Pages/History/Log.aspx");
            Assert.Contains(">Granted<", bob.Html);
            Assert.DoesNotContain(">Hidden<", bob.Html);
            bob.Get("/pages/history/TaskDetails.aspx?run_id=" + run + "&canRestart=true");
            // The restart link's postback target ends in $lbRestart, so its absence means the
            // control was not rendered.
            Assert.DoesNotContain("$lbRestart", bob.Html);

            using (var db = new AutomationDataContext())
            {
                // Setting CanRun on the same grant row makes the restart control appear on the
                // next load.
                db.TaskUsers.Single(m => m.TaskID == granted).CanRun = true;
                db.SubmitChanges();
            }
            bob.Get("/pages/history/TaskDetails.aspx?run_id=" + run + "&canRestart=true");
            bob.PostBack("lbRestart");
            Assert.Equal((byte)StatusID.Submitted, Reload(run).StatusID);
        }

        [Fact]
        public void PagesSendUnknownUsersAndMissingDatabasesAway()
        {
            // A user name with no account is sent to the access-denied page, which names that
            // user.
            var mallory = new Browser("mallory");
            mallory.Get("/Default.aspx");
            Assert.Contains("/Pages/Setup/AccessDenied.aspx", mallory.Url);
            Assert.Contains("User mallory doesn", mallory.Html);

            var settings = new SettingsService();
            var saved = settings.Load<ConnectionData>();
            // Points the saved connection at a database that does not exist; the loaded original
            // is written back in finally.
            var missing = saved;
            missing.Database = "NoSuchDatabase";
            settings.Save(missing);
            try
            {
                var alice = new Browser("alice");
                alice.Get("/Pages/History/Log.aspx");
                // With the database unreachable, pages send the user to the connection setup page.
                Assert.EndsWith("/pages/Setup/AddDbConnection.aspx", alice.Url);
            }
            finally
            {
                settings.Save(saved);
            }
        }
    }
}
