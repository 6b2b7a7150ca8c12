/*
 * Exercises the run submission form and the schedule pages through a Browser logged in as the
 * admin, then checks the rows they write: run parameters, schedule tasks, triggers, schedule
 * users, linked schedules and schedule input. FormTask builds a task whose parameters cover every
 * input kind the form offers. Open selects that task through the category and task postbacks, and
 * Values fills each parameter's input by finding it in its row. Runs made by the pages are read
 * back with Parameters, carried out with RunTask or checked for their status, and LastRun supplies
 * the run ID that the pages' confirmation text must contain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// A new task run and the task's schedules, triggers, schedule users, linked schedules and
    /// schedule input through HTTP.
    /// </summary>
    public class WebScheduleTests : IClassFixture<WebRunningHistoryTests.Site>
    {
        /// <summary>
        /// Writes its arguments to the output file, so a finished run's output shows the parameter
        /// values that were passed.
        /// </summary>
        static readonly string Script = RunnerTests.Script("web-args.sh", "echo \"args: $*\" > \"$OUTPUT_FILE_PATH\"\n");

        /// <summary>
        /// An executable task whose parameters use each input the run form offers.
        /// </summary>
        static int FormTask(string name)
        {
            var settings = new SettingsService();
            // Task options are built up as XML, each SetOptionXML call taking the string from the
            // previous one and the first starting from null.
            string options = settings.SetOptionXML(SettingStructure.Task.Column.TaskTypeID, 1, null);
            options = settings.SetOptionXML(SettingStructure.Task.Column.ExecutablePath, "/bin/sh", options);
            // The task input is stored as JSON, and each parameter gets a data type and, where
            // given, an input kind.
            int taskID = AddTask(name, "web." + name, options, settings.SetOptionJson(SettingStructure.Task.Column.Input, "task input", null),
                Parameter("script", ParameterDataTypeID.String), Parameter("note", ParameterDataTypeID.String, InterfaceType.TextArea),
                Parameter("password", ParameterDataTypeID.String, InterfaceType.Secret), Parameter("color", ParameterDataTypeID.String, InterfaceType.DropDown),
                Parameter("flag", ParameterDataTypeID.Bool, InterfaceType.Checkbox), Parameter("when", ParameterDataTypeID.Datetime, InterfaceType.DateTime),
                Parameter("count", ParameterDataTypeID.Int));
            using (var db = new AutomationDataContext())
            {
                // Only note is required, which lets the form's required check be tested separately
                // from the type check.
                var note = db.TaskParameters.Single(m => m.TaskID == taskID && m.ParameterName == "note");
                note.Required = true;
                db.SubmitChanges();
                // The pick list holds red, then blue with ListOrder 1; the test expects the form
                // value 2 that Values sends to come back as blue.
                settings.SetSetting(SettingSet.Parameter, db.TaskParameters.Single(m => m.TaskID == taskID && m.ParameterName == "color").ParameterID,
                    SettingStructure.Parameter.Column.PickList, new List<ParameterItem> { new ParameterItem { Name = "red", Value = "red" }, new ParameterItem { Name = "blue", Value = "blue", ListOrder = 1 } });
            }
            return taskID;
        }

        /// <summary>
        /// Opens a page as the admin, then selects the Tests category and the named task, since the
        /// task list depends on the category postback.
        /// </summary>
        static Browser Open(string page, string task)
        {
            var alice = new Browser("alice");
            alice.Get(page);
            alice.PostBack("rcbCategory", "", "rcbCategory", alice.Option("rcbCategory", "Tests"));
            alice.PostBack("rcbTask", "", "rcbTask", alice.Option("rcbTask", task));
            return alice;
        }

        /// <summary>
        /// Builds name/value pairs for Click, each input found by its row label; password, color,
        /// flag and when get fixed values, and the first six entries cover only script, note and
        /// password, which the blank-list case relies on.
        /// </summary>
        static string[] Values(Browser page, string script, string note, string count)
        {
            return new[] { page.Row("script", "valueControl"), script, page.Row("note", "valueControl"), note, page.Row("password", "valueControl"), "pw1",
                page.Row("color", "valueControl"), "2", page.Row("flag", "valueControl"), "on", page.Row("when", "valueControl"), "2026-12-24T08:30",
                page.Row("count", "valueControl"), count };
        }

        /// <summary>
        /// Reads a run's stored parameters back as typed values keyed by parameter name; only
        /// parameters that have a stored row appear, so a missing key means nothing was saved.
        /// </summary>
        static Dictionary<string, object> Parameters(long runID)
        {
            using (var db = new AutomationDataContext())
            {
                var support = new DataTypeSupport();
                return db.RunParameters.Where(m => m.RunID == runID).ToList().ToDictionary(m => m.TaskParameter.ParameterName, m => support.GetValue(m.ParameterXml, m.TaskParameter.DataTypeID));
            }
        }

        [Fact]
        public void SubmitQueuesARunWithTheFormsValuesAndRefusesAnEmptyRequiredOne()
        {
            int taskID = FormTask("WebForm");
            using (var db = new AutomationDataContext())
            {
                // An empty category; picking it must leave the submit page up with status 200 even
                // though it has no tasks.
                db.TaskCategories.InsertOnSubmit(new TaskCategory { CategoryName = "Empty" });
                db.SubmitChanges();
            }
            var admin = new Browser("alice");
            admin.Get("/pages/New/SubmitTask.aspx");
            admin.PostBack("rcbCategory", "", "rcbCategory", admin.Option("rcbCategory", "Empty"));
            Assert.EndsWith("/pages/New/SubmitTask.aspx", admin.Url);
            Assert.Equal(200, admin.Status);
            var alice = Open("/pages/New/SubmitTask.aspx", "WebForm");
            // An empty note is refused by the required check.
            alice.Click("btnSubmit", Values(alice, Script, "", "3"));
            Assert.Contains(">Required<", alice.Html);
            // A non-numeric count is refused by the Int parameter's type check.
            alice.Click("btnSubmit", Values(alice, Script, "a note", "three"));
            Assert.Contains(">Incorrect data type<", alice.Html);
            // Neither refused submission queued a run.
            using (var db = new AutomationDataContext()) Assert.False(db.RunLogs.Any(m => m.TaskID == taskID));

            // Adds priority, comment and the notify-only-me box to valid parameter values.
            var fields = Values(alice, Script, "a note", "3").Concat(new[] { "rcbPriority", alice.Option("rcbPriority", "Low"), "tbComment", "from the form", "cbNotifyOnlyMe", "on" });
            alice.Click("btnSubmit", fields.ToArray());
            long runID = LastRun(taskID);
            Assert.Contains("Submitted: Run ID = " + runID, alice.Html);
            var values = Parameters(runID);
            // Each value comes back in its data type: the checkbox's on becomes true, the date
            // text a DateTime and the count an int.
            Assert.Equal("a note", values["note"]);
            Assert.Equal("blue", values["color"]);
            Assert.Equal(true, values["flag"]);
            Assert.Equal(new DateTime(2026, 12, 24, 8, 30, 0), values["when"]);
            Assert.Equal(3, values["count"]);
            // Running it shows that priority and comment were stored on the run and that the note
            // reached the script's arguments.
            var log = RunTask(runID);
            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Equal((byte)PriorityID.Low, log.PriorityID);
            Assert.Equal("from the form", log.Comment);
            Assert.Contains("a note", RunOption(log, "Output"));

            // An optional list left on its blank item gives no value, and a row without an input
            // gives none either.
            using (var db = new AutomationDataContext())
            {
                // Color becomes an Int parameter and count gets no input kind, so an empty list
                // choice and a row without an input can each be checked for storing nothing.
                db.TaskParameters.Single(m => m.TaskID == taskID && m.ParameterName == "color").DataTypeID = (int)ParameterDataTypeID.Int;
                db.TaskParameters.Single(m => m.TaskID == taskID && m.ParameterName == "count").InterfaceTypeID = (short)InterfaceType.Empty;
                db.SubmitChanges();
            }
            alice = Open("/pages/New/SubmitTask.aspx", "WebForm");
            // Keeps only the first six pairs and sends color empty; count has no input left to
            // post.
            alice.Click("btnSubmit", Values(alice, Script, "blank", "3").Take(6).Concat(new[] { alice.Row("color", "valueControl"), "" }).ToArray());
            values = Parameters(LastRun(taskID));
            Assert.Equal("blank", values["note"]);
            // Passes whether the key is missing or holds null.
            Assert.False(values.ContainsKey("color") && values["color"] != null);
            Assert.False(values.ContainsKey("count") && values["count"] != null);
        }

        [Fact]
        public void ScheduleIsAddedWithATriggerReopenedFromTheSchedulePageSubmittedAndDeleted()
        {
            int taskID = FormTask("WebScheduled");
            var alice = Open("/pages/New/SubmitTask.aspx", "WebScheduled");
            // Add Schedule answers with script that opens the schedule details URL for this task.
            alice.Click("btnAddSchedule");
            Assert.Contains("/pages/new/ScheduleDetails.aspx?task_id=" + taskID, alice.Html);
            // A Browser built from the first one stands for the window it opens.
            var details = new Browser(alice);
            details.Get("/pages/new/ScheduleDetails.aspx?task_id=" + taskID);
            // Adding a trigger saves the schedule with its name, comment and parameter values,
            // then asks for a trigger window with -1 in the ScheduleID slot for a new trigger.
            details.Click("btnAddTrigger", Values(details, Script, "nightly", "4").Concat(new[] { "rtbScheduleName", "Nightly", "rtbComment", "first" }).ToArray());
            int scheduleTaskID;
            // The schedule task row exists now, so its ID can be read for the URLs below.
            using (var db = new AutomationDataContext()) scheduleTaskID = db.ScheduleTasks.Single(m => m.TaskID == taskID).ScheduleTaskID;
            Assert.Contains("OpenTriggerWindow('" + scheduleTaskID + "_-1')", details.Html);

            // As with opening output, the parent page's RadAjaxManager postback turns the window
            // argument into the trigger page URL.
            alice.PostBack("RadAjaxManager1", scheduleTaskID + "_-1");
            Assert.Contains("/pages/new/TriggerDetails.aspx?ScheduleTaskID=" + scheduleTaskID + "&amp;ScheduleID=-1", alice.Html);
            var trigger = new Browser(alice);
            trigger.Get("/pages/new/TriggerDetails.aspx?ScheduleTaskID=" + scheduleTaskID + "&ScheduleID=-1");
            // Recurring and Weekly each post back to reshape the form before the days and time are
            // sent with the save click.
            trigger.PostBack("cbRecurring", "", "cbRecurring", "on");
            trigger.PostBack("rcbScheduleType", "", "rcbScheduleType", trigger.Option("rcbScheduleType", "Weekly"));
            trigger.Click("btnSchedule", "cbMonday", "on", "cbFriday", "on", "rdpOccursOnceTime", "22:15");
            Assert.Contains("CloseOnSubmit()", trigger.Html);
            // The reloaded details page lists the trigger's type, day and time.
            details.Get("/pages/new/ScheduleDetails.aspx?task_id=" + taskID);
            Assert.Contains("Weekly", details.Html);
            Assert.Contains("Monday", details.Html);
            Assert.Contains("22:15", details.Html);

            var schedule = Open("/Pages/New/Schedule.aspx", "WebScheduled");
            // Reopened this time from the schedule list page rather than from the submit page.
            schedule.PostBack(schedule.Row("Nightly", "ibOpenScheduleDetails"));
            var reopened = new Browser(schedule);
            reopened.Get("/pages/new/ScheduleDetails.aspx?task_id=" + taskID);
            Assert.Contains("value=\"Nightly\"", reopened.Html);
            // The stored password is not written into the reopened page.
            Assert.DoesNotContain("pw1", reopened.Html);
            // Saving with an empty comment stores null rather than an empty string.
            reopened.Click("btnSchedule", "rtbComment", "");
            using (var db = new AutomationDataContext()) Assert.Null(db.ScheduleTasks.Single(m => m.ScheduleTaskID == scheduleTaskID).Comment);
            using (var db = new AutomationDataContext())
            {
                // Even though the password field came back blank, the stored password still
                // decodes to the value given when the schedule was made.
                var password = db.ScheduleTaskParameters.Single(m => m.ScheduleTaskID == scheduleTaskID && m.TaskParameter.ParameterName == "password");
                Assert.Equal("pw1", new DataTypeSupport().GetValue(password.ParameterXml, password.TaskParameter.DataTypeID));
            }

            schedule.Get("/Pages/New/Schedule.aspx");
            // Submitting from the schedule list queues a run that carries the schedule's parameter
            // values, with status Queued.
            schedule.PostBack(schedule.Row("Nightly", "lbSubmit"));
            long runID = LastRun(taskID);
            Assert.Contains("Submitted: Run ID = " + runID, schedule.Html);
            Assert.Equal("nightly", Parameters(runID)["note"]);
            Assert.Equal((byte)StatusID.Queued, Reload(runID).StatusID);

            // Delete on the schedule list disables the schedule task and removes its trigger links
            // but keeps the row.
            schedule.PostBack(schedule.Row("Nightly", "lbDelete"));
            using (var db = new AutomationDataContext())
            {
                Assert.False(db.ScheduleTasks.Single(m => m.ScheduleTaskID == scheduleTaskID).Enabled);
                Assert.False(db.TaskSchedules.Any(m => m.ScheduleTaskID == scheduleTaskID));
            }

            alice = Open("/pages/New/SubmitTask.aspx", "WebScheduled");
            // Delete from the submit page's list removes the schedule task row itself.
            alice.PostBack(alice.Row("Nightly", "lbDelete"));
            using (var db = new AutomationDataContext()) Assert.False(db.ScheduleTasks.Any(m => m.ScheduleTaskID == scheduleTaskID));

            var bob = new Browser("bob");
            // The plain user's schedule details page offers a Normal option and no Admin option.
            bob.Get("/pages/new/ScheduleDetails.aspx?task_id=" + taskID);
            Assert.Contains(">Normal</option>", bob.Html);
            Assert.DoesNotContain(">Admin</option>", bob.Html);
        }

        [Fact]
        public void ScheduleUsersLinkedSchedulesAndInputAreSavedAndUsedByTheNextRun()
        {
            int parentTask = RunnerTests.ExecTask("WebParent", null), childTask = RunnerTests.ExecTask("WebChild", null);
            // The script copies the input file to the output file, so a run's output shows which
            // input it got.
            string script = RunnerTests.Script("web-input.sh", "cat \"$INPUT_FILE_PATH\" > \"$OUTPUT_FILE_PATH\"\n");
            int parent = RunnerTests.ScheduleTask(parentTask, "parent", script), child = RunnerTests.ScheduleTask(childTask, "child", script);
            var alice = new Browser("alice");
            var settings = new SettingsService();
            // Re-reads the parent's user list on each call, with an empty list when none is
            // stored.
            Func<List<ScheduleTaskUser>> users = () => settings.GetSetting(SettingSet.ScheduleTask, parent, SettingStructure.ScheduleTask.Column.Users, new List<ScheduleTaskUser>());

            alice.Get("/pages/new/ScheduleUsers.aspx?schedule_task_id=" + parent);
            // A newly added schedule user is notified on success by default.
            alice.Click("btnAddUser", "rcbUsers", alice.Option("rcbUsers", "bob Tester (bob)"));
            Assert.True(users().Single().NotifyOnSuccess);
            // Unticking posts the checkbox with a null value, since an unchecked box sends
            // nothing.
            alice.PostBack(alice.Row("bob Tester", "cbNotifyOnSuccess"), "", alice.Row("bob Tester", "cbNotifyOnSuccess"), null);
            Assert.False(users().Single().NotifyOnSuccess);
            alice.Get("/pages/new/ScheduleUsers.aspx?schedule_task_id=" + parent);
            Assert.Contains(">bob Tester<", alice.Html);

            alice.Get("/pages/new/ScheduleLinkedSchedules.aspx?schedule_task_id=" + parent);
            alice.PostBack("rcbCategory", "", "rcbCategory", alice.Option("rcbCategory", "Tests"));
            alice.PostBack("rcbTask", "", "rcbTask", alice.Option("rcbTask", "WebChild"));
            // The link fires when the parent succeeds, and the stored list holds the child's
            // schedule task ID.
            alice.Click("btnAddLinkedSchedule", "rcbScheduleTasks", alice.Option("rcbScheduleTasks", "child"), "rcbLinkedScheduleEvents", alice.Option("rcbLinkedScheduleEvents", "OnSuccess"));
            Assert.Contains(">child<", alice.Html);
            var linked = settings.GetSetting(SettingSet.ScheduleTask, parent, SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>());
            Assert.Equal(child, linked.Single().LinkedScheduleTaskID);

            // The input page starts from the task's input; the saved text then replaces it for
            // this schedule's runs.
            alice.Get("/pages/new/ScheduleInput.aspx?task_id=" + parentTask + "&schedule_task_id=" + parent);
            Assert.Contains("line from the task input", alice.Html);
            alice.Click("btnSave", "rtbScheduleInput", "the schedule's own input");
            Assert.Contains("CloseOnSubmit()", alice.Html);

            // Once the parent schedule's run is carried out, its output holds the schedule input,
            // and the OnSuccess link has queued a run of the child.
            Assert.True(new Foundation.API.ServiceMethods().RunSchedule(parent));
            var log = RunTask(LastRun(parentTask));
            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("the schedule's own input", RunOption(log, "Output"));
            Assert.Equal((byte)StatusID.Queued, Reload(LastRun(childTask)).StatusID);
        }

        [Fact]
        public void TriggersRefuseTimesInThePastAndEndsBeforeStartsAndNameTheMonthlyDay()
        {
            int taskID = FormTask("WebTriggers"), scheduleTaskID = RunnerTests.ScheduleTask(taskID, "triggers"), gone = RunnerTests.ScheduleTask(taskID, "gone");
            string page = "/pages/new/TriggerDetails.aspx?ScheduleTaskID=" + scheduleTaskID + "&ScheduleID=-1";
            var alice = new Browser("alice");
            // An unknown ScheduleID is treated as a new trigger: saving still closes the window
            // and links a schedule to the task.
            alice.Get("/pages/new/TriggerDetails.aspx?ScheduleTaskID=" + gone + "&ScheduleID=999999");
            alice.Click("btnSchedule", "rdpOneTimeDate", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"), "rdpOneTimeTime", "10:00");
            Assert.Contains("CloseOnSubmit()", alice.Html);
            using (var db = new AutomationDataContext()) Assert.True(db.TaskSchedules.Any(m => m.ScheduleTaskID == gone));
            alice.Get(page);
            // A one-time trigger set a day in the past is refused.
            alice.Click("btnSchedule", "rdpOneTimeDate", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), "rdpOneTimeTime", "10:00");
            Assert.Contains("DateTime must be greater than the current DateTime", alice.Html);

            alice.PostBack("cbRecurring", "", "cbRecurring", "on");
            // With an end date chosen, a start after the end is refused; the message is matched
            // exactly as the page writes it.
            alice.PostBack("rblHasEndDate", "", "rblHasEndDate", "true");
            alice.Click("btnSchedule", "rdpStartDate", "2027-02-01", "rdpEndDate", "2027-01-01");
            Assert.Contains("Start date must be less that the end date", alice.Html);

            // Monthly with the day-order choice and several runs a day: the second Tuesday, every
            // five minutes between the two times.
            alice.PostBack("rcbScheduleType", "", "rcbScheduleType", alice.Option("rcbScheduleType", "Monthly"));
            alice.PostBack("rblTheDay", "", "rblTheDay", "true");
            alice.PostBack("rblOccursOnceADay", "", "rblOccursOnceADay", "false");
            alice.Click("btnSchedule", "rdpEndDate", "2027-06-01", "rcbDayOrder", alice.Option("rcbDayOrder", "second"), "rcbDayType", alice.Option("rcbDayType", "Tuesday"),
                "rntbOccursEvery", "5", "rcbTimeType", alice.Option("rcbTimeType", "minute"), "rdpStartingAt", "08:00", "rdpEndingAt", "09:00");
            Assert.Contains("CloseOnSubmit()", alice.Html);
            using (var db = new AutomationDataContext())
            {
                // The saved schedule's name and description reflect the chosen type, day and
                // interval.
                var schedule = db.TaskSchedules.Single(m => m.ScheduleTaskID == scheduleTaskID).Schedule;
                Assert.Equal("Monthly", schedule.ScheduleName);
                Assert.Contains("second Tuesday", schedule.ScheduleDescription);
                Assert.Contains("Every 5 minute(s)", schedule.ScheduleDescription);
            }
        }

        [Fact]
        public void LoadTaskFilesSubmittedWithACatalogFileInstallsIt()
        {
            // The built catalog assembly from the repository tree is uploaded as it is, so it must
            // exist before this test runs.
            string dll = System.IO.Path.Combine(Root, "004_AutomationCatalogs/bin/Debug/net48/Automation.Catalogs.dll");
            var alice = new Browser("alice");
            alice.Get("/pages/New/SubmitTask.aspx");
            alice.PostBack("rcbCategory", "", "rcbCategory", alice.Option("rcbCategory", "Administration"));
            alice.PostBack("rcbTask", "", "rcbTask", alice.Option("rcbTask", "Load Task Files"));
            // Upload posts the file in the List of Files input together with the category name,
            // then submits through btnSubmit.
            alice.Upload(alice.Row("List of Files", "valueControl"), "Automation.Catalogs.dll", "application/octet-stream", System.IO.File.ReadAllBytes(dll), "btnSubmit",
                alice.Row("Category Name", "valueControl"), "Uploaded");
            // TaskID finds the Load Task Files task by its contract name.
            long runID = LastRun(TaskID(SettingsService.LoadTaskFilesContractName));
            Assert.Contains("Submitted: Run ID = " + runID, alice.Html);
            Assert.Equal((byte)StatusID.Completed, RunTask(runID).StatusID);
            // Running the upload installs the catalog's tasks under the category given on the
            // form.
            using (var db = new AutomationDataContext()) Assert.Contains(db.Tasks, m => m.TaskName == "Hello World" && m.TaskCategory.CategoryName == "Uploaded");
        }
    }
}
