/*
 * Drives the Develop pages of the web site through a scripted Browser as an admin, a developer and
 * a plain user. It then checks the outcome directly in the database through AutomationDataContext
 * and in stored settings through SettingsService. Each test creates its own category or task,
 * either with the local helpers or with shared ones from TestEnvironment and RunnerTests, works
 * the pages with Get, PostBack and Click, and asserts on the returned HTML or on stored rows.
 * Several tests keep one Browser on the Tasks page and open a second for the popup page, then
 * replay on the first the AJAX call that closing the popup makes. Two tests finish by running the
 * task or starting the service script, to show that what the pages saved actually works.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Automation.Foundation;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// The Develop pages through HTTP: categories and tasks, task details, parameters and pick
    /// lists, task users, task input, the code snippet and the upload of task files, each then used
    /// by a run.
    /// </summary>
    public class WebDevelopTests : IClassFixture<WebDevelopTests.Site>
    {
        /// <summary>
        /// Class fixture for xUnit: one instance is built before the first test and shared by all
        /// of them, so the three accounts exist for every test.
        /// </summary>
        public class Site : WebSite
        {
            public readonly string Name = Create();

            public Site()
            {
                // Three roles are covered: admin and dev may use the Develop pages, and carol, a
                // plain user, is used to show access is refused.
                WebSetupTests.AddUser("admin", RoleID.Admin);
                WebSetupTests.AddUser("dev", RoleID.Developer);
                WebSetupTests.AddUser("carol", RoleID.User);
            }
        }

        /// <summary>
        /// One shared SettingsService used only to read and write settings in setup and assertions.
        /// </summary>
        static readonly SettingsService Settings = new SettingsService();

        /// <summary>
        /// Returns the ID of the category with exactly this name, inserting it with an empty
        /// description when absent, so tests can call it again without creating duplicates.
        /// </summary>
        static int Category(string name)
        {
            using (var db = new AutomationDataContext())
            {
                var category = db.TaskCategories.FirstOrDefault(m => m.CategoryName == name);
                if (category == null) db.TaskCategories.InsertOnSubmit(category = new TaskCategory { CategoryName = name, CategoryDescription = "" });
                // Runs in both branches, and with nothing pending it writes nothing; the ID is
                // read after it so a newly inserted row has its key filled in.
                db.SubmitChanges();
                return category.CategoryID;
            }
        }

        /// <summary>
        /// Null when no task has the name, which the delete checks rely on; SingleOrDefault throws
        /// if two tasks share the name.
        /// </summary>
        static Foundation.Data.Task Task(string name) { using (var db = new AutomationDataContext()) return db.Tasks.SingleOrDefault(m => m.TaskName == name); }

        /// <summary>
        /// Ordered by ListOrder so an index here matches the row position in the parameter grid. A
        /// new context is used on each call, so values written by a postback are seen.
        /// </summary>
        static List<TaskParameter> Parameters(int taskID) { using (var db = new AutomationDataContext()) return db.TaskParameters.Where(m => m.TaskID == taskID).OrderBy(m => m.ListOrder).ToList(); }

        // The Tasks page on the given category, as the user who picks it.
        static Browser TasksPage(string user, string category)
        {
            var b = new Browser(user);
            b.Get("/Pages/Develop/Tasks.aspx");
            // Choosing a category is a postback of the combo with the option value found by its
            // text; the page then lists that category's tasks.
            b.PostBack("rcbCategory", "", "rcbCategory", b.Option("rcbCategory", category));
            return b;
        }

        // The form name of a control inside the grid's edit or insert form.
        static string InForm(Browser b, string id) => Regex.Match(b.Html, "name=\"([^\"]*\\$(?:ins|ef\\d+)\\$" + id + ")\"").Groups[1].Value;

        /// <summary>
        /// The insert form must be opened first, because its field names only appear in the HTML
        /// after InitInsertButton. An unchecked Required box is posted as null rather than "on".
        /// The HTML after btnUpdate is returned so callers can assert on validation messages.
        /// </summary>
        static string InsertParameter(Browser b, string display, string member, string dataType, bool required = false)
        {
            b.PostBack("InitInsertButton");
            return b.PostBack("btnUpdate", "", InForm(b, "tbxParameterName"), display, InForm(b, "tbxObjectMemberName"), member,
                InForm(b, "rcbDataType"), b.Option("rcbDataType", dataType), InForm(b, "cbRequired"), required ? "on" : null);
        }

        /// <summary>
        /// Takes the grid name from the RadGridRowDrop script call in the page. It is the event
        /// target for "RowDrop:from:to:Above" postbacks, and the argument's format is seen in the
        /// tests below.
        /// </summary>
        static string GridName(Browser b) => Regex.Match(b.Html, "RadGridRowDrop\\('[^']*','([^']*)'\\)").Groups[1].Value;

        [Fact]
        public void CategoriesAreAddedEditedDeletedAndTheChoiceIsRemembered()
        {
            var dev = new Browser("dev");
            dev.Get("/Pages/Develop/Tasks.aspx");
            dev.PostBack("lbNewCategory");
            // After the add, the new category becomes the selected option, which the next
            // assertion checks.
            dev.PostBack("lbAddCategory", "", "rtbCategoryName", "Reports", "rtbCategoryDescription", "monthly");
            Assert.Matches("selected=\"selected\">Reports</option>", dev.Html);
            // Opens the edit form filled with the current values, so the description appears as
            // the textbox value.
            dev.PostBack("lbEditCategory");
            Assert.Contains("value=\"monthly\"", dev.Html);
            // Only the name is posted, so the description already in the form is kept. The single
            // row is renamed, which is why only "Reports 2" carrying "monthly" is found and the
            // later StartsWith check finds nothing.
            dev.PostBack("lbAddCategory", "", "rtbCategoryName", "Reports 2");
            using (var db = new AutomationDataContext()) Assert.Equal("monthly", db.TaskCategories.Single(m => m.CategoryName == "Reports 2").CategoryDescription);

            // A fresh browser for the same user opens with Reports 2 selected, so the chosen
            // category outlives the first session.
            var again = new Browser("dev");
            again.Get("/Pages/Develop/Tasks.aspx");
            Assert.Matches("selected=\"selected\">Reports 2</option>", again.Html);
            again.PostBack("lbDeleteCategory");
            using (var db = new AutomationDataContext()) Assert.False(db.TaskCategories.Any(m => m.CategoryName.StartsWith("Reports")));

            var carol = new Browser("carol");
            // carol has the User role, so a Develop page redirects her to the access denied page.
            carol.Get("/pages/develop/TaskParams.aspx?task_id=1");
            Assert.Contains("/Pages/Setup/AccessDenied.aspx", carol.Url);
        }

        [Fact]
        public void CategoryHoldingTasksIsNotDeleted()
        {
            int categoryID = Category("Holding");
            int taskID = AddTask("Held", "web.held", null, null);
            using (var db = new AutomationDataContext())
            {
                // The task is moved into the category directly in the database because AddTask is
                // called here without a category.
                db.Tasks.Single(m => m.TaskID == taskID).CategoryID = categoryID;
                db.SubmitChanges();
            }
            var dev = TasksPage("dev", "Holding");
            dev.PostBack("lbDeleteCategory");
            Assert.Contains("Category with available tasks cannot be deleted", dev.Html);
            // Deleting the only task through its grid row empties the category, so the second
            // delete attempt succeeds.
            dev.PostBack(dev.Row("Held", "lbDelete"));
            dev.PostBack("lbDeleteCategory");
            using (var db = new AutomationDataContext()) Assert.False(db.TaskCategories.Any(m => m.CategoryID == categoryID));
        }

        [Fact]
        public void TasksOfEachTypeAreAddedEditedAndDeleted()
        {
            int categoryID = Category("Develop");
            var admin = TasksPage("admin", "Develop");
            admin.Click("btnAdd");
            string add = "/pages/develop/TaskDetails.aspx?CategoryID=" + categoryID;
            Assert.Contains(add, admin.Html);

            var popup = new Browser("admin");
            popup.Get(add);
            // Enabling custom subjects posts back first, so the start subject field and the High
            // priority are part of the form when Submit is clicked.
            popup.PostBack("cbCustomSubjects", "", "cbCustomSubjects", "on", "rcbDefaultPriority", popup.Option("rcbDefaultPriority", "High"));
            popup.Click("btnSubmit", "rtbTaskName", "Exec job", "rtbExecutablePath", "/bin/sh", "rtbEmailStartSubject", "Exec started");
            Assert.Contains("CloseOnSubmit()", popup.Html);
            int exec = Task("Exec job").TaskID;
            // A new executable task gets exactly one parameter, with member name "arguments".
            Assert.Equal("arguments", Parameters(exec).Single().ObjectMemberName);
            Assert.Equal((int)PriorityID.High, Settings.GetSetting<int>(SettingSet.Task, exec, SettingStructure.Task.Column.DefaultPriorityID));

            popup.Get(add);
            // Each postback shows the fields for the next option: the API URL, the pool count, and
            // the machine and login for a custom account.
            popup.PostBack("rcbTaskType", "", "rcbTaskType", popup.Option("rcbTaskType", "API"));
            popup.PostBack("cbPooled", "", "cbPooled", "on");
            popup.PostBack("cbCustomAccount", "", "cbCustomAccount", "on");
            popup.Click("btnSubmit", "rtbTaskName", "Api job", "rtbApiUrl", "http://127.0.0.1:9/api", "rntbNumberOfPools", "2", "rtbMachineToRun", "box1",
                "rtbLogin", "svc", "rtbPassword", "pw", "rtbDomain", "CORP");
            var api = Task("Api job");
            Assert.True(api.Pooled);
            Assert.Equal(2, api.PoolsCount);
            // The machine is stored inside the task's options XML, while the account is a separate
            // task setting.
            Assert.Equal("box1", Settings.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, api.TaskOptionsXml));
            Assert.Equal("svc", Settings.GetSetting<RunAccountSetting>(SettingSet.Task, api.TaskID, SettingStructure.Task.Column.AccountSettings).Login);
            popup.Get("/pages/develop/TaskDetails.aspx?task_id=" + api.TaskID);
            // The stored password is never written back into the form.
            Assert.DoesNotContain("value=\"pw\"", popup.Html);
            // Submitting with only the domain changed keeps the stored password, which still
            // decrypts to "pw".
            popup.Click("btnSubmit", "rtbDomain", "CORP2");
            var account = Settings.GetSetting<RunAccountSetting>(SettingSet.Task, api.TaskID, SettingStructure.Task.Column.AccountSettings);
            Assert.Equal("CORP2", account.Domain);
            Assert.Equal("pw", Foundation.Common.Encryption.Decrypt(account.Password, true));
            var method = Parameters(api.TaskID).Single(m => m.ObjectMemberName == "Method");
            // An API task gets these three parameters in this order, and Method gets a five item
            // pick list.
            Assert.Equal(new[] { "Method", "Authorization", "Timeout" }, Parameters(api.TaskID).Select(m => m.ObjectMemberName));
            Assert.Equal(5, Settings.GetSetting<List<ParameterItem>>(SettingSet.Parameter, method.ParameterID, SettingStructure.Parameter.Column.PickList).Count);

            popup.Get(add);
            popup.PostBack("rcbTaskType", "", "rcbTaskType", popup.Option("rcbTaskType", "MEF"));
            popup.Click("btnSubmit", "rtbTaskName", "Catalog job", "rtbContractName", "web.develop.catalog");
            // A MEF task stores TaskTypeID 0 in its options XML.
            Assert.Equal(0, Settings.GetOptionXML<int>(SettingStructure.Task.Column.TaskTypeID, Task("Catalog job").TaskOptionsXml));

            // Replays on the Tasks page the ConfirmTrue call that the popup makes when it closes,
            // which reloads the grid.
            admin.PostBack("RadAjaxManager1", "ConfirmTrue");
            admin.PostBack(admin.Row("Exec job", "ibOpenTaskDetails"));
            Assert.Contains("/pages/develop/TaskDetails.aspx?task_id=" + exec, admin.Html);
            // Added in category Tests, so renaming Exec job into Tests clashes while keeping it in
            // Develop does not: the unique name check is made within a category.
            AddTask("Exec job 2", "web.develop.twin", null, null);
            popup.Get("/pages/develop/TaskDetails.aspx?task_id=" + exec);
            Assert.Contains("value=\"Exec started\"", popup.Html);
            popup.Click("btnSubmit", "rtbTaskName", "Exec job 2", "rcbCategory", popup.Option("rcbCategory", "Tests"));
            Assert.Contains("Please input unique task name for the project", popup.Html);
            popup.Click("btnSubmit", "rtbTaskName", "Exec job 2", "rcbCategory", popup.Option("rcbCategory", "Develop"));
            // The rename still kept the custom start subject and the High priority saved earlier.
            Assert.Equal("Exec started", Settings.GetSetting<string>(SettingSet.Task, exec, SettingStructure.Task.Column.EmailStartSubject));
            Assert.Equal((int)PriorityID.High, Settings.GetSetting<int>(SettingSet.Task, exec, SettingStructure.Task.Column.DefaultPriorityID));

            admin.PostBack("RadAjaxManager1", "ConfirmTrue");
            Assert.Contains(">Exec job 2<", admin.Html);
            // Deleting a task also removes its parameter rows, their pick list settings and its
            // account setting.
            admin.PostBack(admin.Row("Api job", "lbDelete"));
            Assert.Null(Task("Api job"));
            Assert.Empty(Parameters(api.TaskID));
            Assert.False(Settings.Exists(SettingSet.Parameter, method.ParameterID, SettingStructure.Parameter.Column.PickList));
            Assert.False(Settings.Exists(SettingSet.Task, api.TaskID, SettingStructure.Task.Column.AccountSettings));
        }

        [Fact]
        public void ATaskMadeHereRunsWithItsParametersUsersAndInput()
        {
            int categoryID = Category("Made");
            var dev = new Browser("dev");
            dev.Get("/pages/develop/TaskDetails.aspx?CategoryID=" + categoryID);
            dev.Click("btnSubmit", "rtbTaskName", "Made job", "rtbExecutablePath", "/bin/sh");
            int taskID = Task("Made job").TaskID;

            dev.Get("/pages/develop/TaskParams.aspx?task_id=" + taskID);
            InsertParameter(dev, "Greeting", "GREETING", "EnvironmentVariable", true);
            Assert.True(Parameters(taskID).Last().Required);

            dev.Get("/pages/develop/TaskInput.aspx?task_id=" + taskID);
            // One character over SettingsService.MaxInputStringSize is rejected with a message and
            // nothing closes.
            dev.Click("btnSave", "rtbTaskInput", new string('x', SettingsService.MaxInputStringSize + 1));
            Assert.Contains("Task input is too long", dev.Html);
            dev.Click("btnSave", "rtbTaskInput", "input made here");
            Assert.Contains("CloseOnSubmit()", dev.Html);

            dev.Get("/pages/develop/TaskUsers.aspx?task_id=" + taskID);
            dev.Click("btnAddUser", "rcbUsers", dev.Option("rcbUsers", "carol Tester (carol)"));
            // Ticking NotifyOnStart and unticking CanRun each post back on that row's checkbox.
            // The row then has all three notify flags set, so success and failure notification are
            // on once the user is added.
            dev.PostBack(dev.Row("carol Tester (carol)", "cbNotifyOnStart"), "", dev.Row("carol Tester (carol)", "cbNotifyOnStart"), "on");
            dev.PostBack(dev.Row("carol Tester (carol)", "cbCanRun"), "", dev.Row("carol Tester (carol)", "cbCanRun"), null);
            using (var db = new AutomationDataContext())
            {
                var user = db.TaskUsers.Single(m => m.TaskID == taskID && m.User.UserName == "carol");
                Assert.True(user.NotifyOnStart && user.NotifyOnSuccess && user.NotifyOnFailure && !user.CanRun);
            }
            // Removing the user deletes the TaskUsers row rather than clearing its flags.
            dev.PostBack(dev.Row("carol Tester (carol)", "lbDelete"));
            using (var db = new AutomationDataContext()) Assert.False(db.TaskUsers.Any(m => m.TaskID == taskID && m.User.UserName == "carol"));

            dev.Get("/pages/develop/ShowCodeSnippet.aspx?task_id=" + taskID);
            // The snippet shows the display name in a Parameter attribute, HTML encoded, along
            // with the GREETING member name.
            Assert.Contains("[Parameter(&quot;Greeting&quot;)]", dev.Html);
            Assert.Contains("GREETING", dev.Html);

            // The script prints the GREETING variable and the input file. The run completes only
            // if the required parameter gets the queued value "hello" and the saved input is
            // written to INPUT_FILE_PATH.
            string script = RunnerTests.Script("made.sh", "echo \"greeting=$GREETING\"\ncat \"$INPUT_FILE_PATH\"\n");
            var log = RunTask(Queue(taskID, script, "hello"));
            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("greeting=hello", log.Output);
            Assert.Contains("input made here", log.Output);
        }

        [Fact]
        public void ParametersAreEditedSwitchedReorderedAndDeletedUnlessScheduled()
        {
            int taskID = RunnerTests.ExecTask("ParamJob", null);
            // Index 1 is the row shown as "first" in the grid; its ID is kept because the grid
            // position changes below.
            int first = Parameters(taskID)[1].ParameterID;
            var dev = new Browser("dev");
            dev.Get("/pages/develop/TaskParams.aspx?task_id=" + taskID);
            dev.PostBack(dev.Row("first", "lbEdit"));
            // The edit form keeps the member name, so only the display name and Required change.
            dev.PostBack("btnUpdate", "", InForm(dev, "tbxParameterName"), "First value", InForm(dev, "cbRequired"), "on");
            Assert.Equal("First value", Parameters(taskID)[1].ParameterName);
            Assert.True(Parameters(taskID)[1].Required);

            // Locking the parameter stores ParameterType 1 in its settings.
            dev.PostBack(dev.Row("First value", "cbLocked"), "", dev.Row("First value", "cbLocked"), "on");
            Assert.Equal(1, Settings.GetSetting<int>(SettingSet.Parameter, first, SettingStructure.Parameter.Column.ParameterType));
            // Finds the table row holding "First value" and takes the name of the first select in
            // it, the interface mode combo. Posting "2" to it stores InterfaceType.Secret.
            string mode = Regex.Match(Regex.Match(dev.Html, "<tr[^>]*>(?:(?!</tr>).)*>First value<.*?</tr>", RegexOptions.Singleline).Value, "<select name=\"([^\"]*)\"").Groups[1].Value;
            dev.PostBack(mode, "", mode, "2");
            Assert.Equal((short)InterfaceType.Secret, Parameters(taskID)[1].InterfaceTypeID);

            // Drops the row at index 1 above index 0, so the parameter that was second becomes
            // first.
            dev.PostBack(GridName(dev), "RowDrop:1:0:Above");
            Assert.Equal(first, Parameters(taskID)[0].ParameterID);

            // A schedule that uses the parameter blocks its deletion, and the message names the
            // schedule. Removing that schedule's parameter values lifts the block.
            int scheduleTaskID = RunnerTests.ScheduleTask(taskID, "param schedule", "s", "f");
            dev.PostBack(dev.Row("First value", "lbDelete"));
            Assert.Contains("cannot be deleted. Please remove a schedule param schedule first.", dev.Html);
            using (var db = new AutomationDataContext())
            {
                db.ScheduleTaskParameters.DeleteAllOnSubmit(db.ScheduleTaskParameters.Where(m => m.ScheduleTaskID == scheduleTaskID));
                db.SubmitChanges();
            }
            dev.PostBack(dev.Row("First value", "lbDelete"));
            Assert.DoesNotContain(Parameters(taskID), m => m.ParameterID == first);
        }

        [Fact]
        public void ParameterNamesAndTypesAreCheckedWithTheirMessages()
        {
            int taskID = RunnerTests.ExecTask("CheckedJob", null);
            var dev = new Browser("dev");
            dev.Get("/pages/develop/TaskParams.aspx?task_id=" + taskID);
            // Each insert is refused with its own message, so the task keeps the 4 parameters it
            // started with.
            Assert.Contains("Object member name of parameter cannot contain blank spaces", InsertParameter(dev, "Two words", "two words", "String"));
            Assert.Contains("Please input unique class member name for the task", InsertParameter(dev, "Other", "first", "String"));
            Assert.Contains("Please input unique parameter display name for the task", InsertParameter(dev, "first", "other", "String"));
            Assert.Contains("Task must be of Web API type to add http headers", InsertParameter(dev, "Header", "header", "HttpHeader"));
            Assert.Contains("This environment variable name is reserved", InsertParameter(dev, "Input", "INPUT_FILE_PATH", "EnvironmentVariable"));
            Assert.Equal(4, Parameters(taskID).Count);
        }

        [Fact]
        public void PickListItemsAreParsedByDataTypeAndMakeTheParameterAPickList()
        {
            // One parameter for each data type whose parsing is checked; ids follows ListOrder, so
            // ids[0] is count.
            int taskID = AddTask("PickJob", "web.pick", null, null, Parameter("count", ParameterDataTypeID.Int), Parameter("ratio", ParameterDataTypeID.Double),
                Parameter("small", ParameterDataTypeID.Byte), Parameter("name", ParameterDataTypeID.String));
            var ids = Parameters(taskID).Select(m => m.ParameterID).ToArray();
            var tasks = TasksPage("dev", "Tests");
            // tasks plays the main window and dev the popup opened from it.
            tasks.PostBack(tasks.Row("PickJob", "lbParams"));
            var dev = new Browser("dev");
            dev.Get("/pages/develop/TaskParams.aspx?task_id=" + taskID);
            // The grid's pick list button only writes an OpenPickListWindow call with the
            // parameter ID. The Tasks page is then sent that ID through RadAjaxManager1 and
            // renders the pick list URL.
            dev.PostBack(dev.Row("count", "ibOpenPickList"));
            Assert.Contains("OpenPickListWindow(" + ids[0] + ")", dev.Html);
            tasks.PostBack("RadAjaxManager1", ids[0].ToString());
            Assert.Contains("/pages/Develop/ParameterPickList.aspx?ParameterID=" + ids[0], tasks.Html);

            dev.Get("/pages/Develop/ParameterPickList.aspx?ParameterID=" + ids[0]);
            Assert.Contains("Value must be a Int data type", dev.Click("btnAdd", "rtbValue", "abc"));
            // "07" parses as the Int 7, which is why adding "7" is refused as not unique. A single
            // item leaves the parameter a TextBox.
            dev.Click("btnAdd", "rtbValue", "07");
            Assert.Equal((short)InterfaceType.TextBox, Parameters(taskID)[0].InterfaceTypeID);
            Assert.Contains("Value must be unique", dev.Click("btnAdd", "rtbValue", "7"));
            dev.Click("btnAdd", "rtbValue", "9");
            dev.Click("btnAdd", "rtbValue", "11");
            // With three items, 7, 9 and 11, the parameter has become a DropDown.
            Assert.Equal((short)InterfaceType.DropDown, Parameters(taskID)[0].InterfaceTypeID);
            dev.PostBack(dev.Row("11", "lbEdit"));
            dev.PostBack("btnUpdate", "", InForm(dev, "rtbEditValue"), "12");
            dev.PostBack(dev.Row("9", "lbEdit"));
            // An edit is parsed like an add, so "nine" is refused and 9 stays.
            Assert.Contains("Value must be a Int data type", dev.PostBack("btnUpdate", "", InForm(dev, "rtbEditValue"), "nine"));
            // Items are now 7, 9, 12; moving index 2 above index 0 gives 12, 7, 9, and deleting 7
            // leaves 12 then 9.
            dev.PostBack(GridName(dev), "RowDrop:2:0:Above");
            dev.PostBack(dev.Row("7", "lbDelete"));
            var items = Settings.GetSetting<List<ParameterItem>>(SettingSet.Parameter, ids[0], SettingStructure.Parameter.Column.PickList).OrderBy(m => m.ListOrder);
            Assert.Equal(new[] { "12", "9" }, items.Select(m => Convert.ToString(m.Value)));
            // Clearing removes the whole pick list setting and turns the parameter back into a
            // TextBox.
            dev.PostBack("lbClear");
            Assert.False(Settings.Exists(SettingSet.Parameter, ids[0], SettingStructure.Parameter.Column.PickList));
            Assert.Equal((short)InterfaceType.TextBox, Parameters(taskID)[0].InterfaceTypeID);
            dev.Click("btnCancel");
            Assert.Contains("CloseOnSubmit()", dev.Html);
            // RefreshChild on the Tasks page replaces the pick list popup with the parameters page
            // of the same task.
            tasks.PostBack("RadAjaxManager1", "RefreshChild");
            Assert.DoesNotContain("ParameterPickList.aspx", tasks.Html);
            Assert.Contains("TaskParams.aspx?task_id=" + taskID, tasks.Html);

            // Each tuple holds the parameter ID, a value its type must reject (null skips that
            // check), a value it accepts, and the type name in the message. For example, "300" is
            // out of range for Byte while "200" is stored.
            foreach (var check in new[] { Tuple.Create(ids[1], "x1", "2.5", "Double"), Tuple.Create(ids[2], "300", "200", "Byte"), Tuple.Create(ids[3], (string)null, " text ", "String") })
            {
                dev.Get("/pages/Develop/ParameterPickList.aspx?ParameterID=" + check.Item1);
                if (check.Item2 != null) Assert.Contains("Value must be a " + check.Item4 + " data type", dev.Click("btnAdd", "rtbValue", check.Item2));
                dev.Click("btnAdd", "rtbValue", check.Item3);
                // Read back with the invariant culture, so 2.5 compares as "2.5"; " text " is
                // stored trimmed as "text".
                Assert.Equal(check.Item3.Trim(), Convert.ToString(Settings.GetSetting<List<ParameterItem>>(SettingSet.Parameter, check.Item1, SettingStructure.Parameter.Column.PickList).Single().Value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void UploadedCatalogIsLoadedByTheServiceIntoTheCategory()
        {
            Category("Uploads");
            var admin = TasksPage("admin", "Uploads");
            admin.PostBack("lbUploadTask");
            Assert.Contains("/pages/develop/UploadFiles.aspx?category_name=Uploads", admin.Html);
            var popup = new Browser("admin");
            popup.Get("/pages/develop/UploadFiles.aspx?category_name=Uploads");
            string dll = Path.Combine(Root, "004_AutomationCatalogs/bin/Debug/net48/Automation.Catalogs.dll");
            // The upload closes the popup and queues a run of the task named by
            // LoadTaskFilesContractName, whose newest run is taken next.
            Assert.Contains("CloseOnSubmit()", popup.Upload("RadUploadDll", Path.GetFileName(dll), "application/octet-stream", File.ReadAllBytes(dll), "btnUpload"));
            long run = LastRun(TaskID(SettingsService.LoadTaskFilesContractName));

            string service = Path.Combine(Root, "001_AutomationService/service.sh");
            // Sets the service polling interval to 1000 ms so the queued run is picked up soon
            // after start.
            Settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, Settings.SetOptionJson(SettingStructure.Application.Column.PollingFrequencyMS, 1000, null));
            Run("bash", service + " start", Root, 30);
            try
            {
                // Polls every 200 ms up to 300 times, about 60 seconds, and stops early on
                // Completed or Failed.
                for (int i = 0; i < 300 && Reload(run).StatusID != (byte)StatusID.Completed && Reload(run).StatusID != (byte)StatusID.Failed; i++) System.Threading.Thread.Sleep(200);
            }
            finally
            {
                // Runs even when polling throws, so the service is stopped and the polling setting
                // removed before any other test.
                Run("bash", service + " stop", Root, 30);
                Settings.DeleteSettingColumn(SettingSet.Application, 1, SettingStructure.Application.Column.AutomationServiceProperties);
            }
            Assert.Equal((byte)StatusID.Completed, Reload(run).StatusID);
            admin.Get("/Pages/Develop/Tasks.aspx");
            // The catalog's task shows on the Tasks page once the run has loaded the uploaded
            // file.
            Assert.Contains(">Hello World<", admin.Html);
        }
    }
}
