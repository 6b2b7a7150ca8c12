/*
 * Checks the setup pages, the error page, the Connecting redirect and the title image handler
 * through a Browser, using the WebSite fixture and databases made on the SQL Server stub. Several
 * tests call Create and AddUser themselves to start from a fresh database. Tests that delete or
 * change the saved ConnectionData write it back afterwards. AddUser also supplies the accounts for
 * the Site fixture in WebRunningHistoryTests.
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
    /// The web interface's setup pages, error page, Connecting page and title image, through HTTP
    /// against the site as site.sh starts it.
    /// </summary>
    public class WebSetupTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// Server address in the host,port form that the connection page takes, with the port taken
        /// from SQLSTUB_PORT when it is set.
        /// </summary>
        static readonly string Server = "127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSTUB_PORT") ?? "14330");

        static string NewDatabase(string prefix)
        {
            // A timestamp with milliseconds keeps the names from separate calls apart.
            string name = prefix + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // The stub's start script creates the empty database, with 60 seconds allowed.
            Run("bash", Path.Combine(Root, "stubs/SqlServer/start.sh") + " create-db " + name, Root, 60);
            return name;
        }

        /// <summary>
        /// Adds an active user with exactly one role; every last name is Tester, which the schedule
        /// users page shows beside the first name.
        /// </summary>
        internal static void AddUser(string name, RoleID role)
        {
            using (var db = new AutomationDataContext())
            {
                var user = new User { UserName = name, FirstName = name, LastName = "Tester", Email = name + "@example.com", Active = true };
                user.UserRoles.Add(new UserRole { RoleID = (int)role });
                db.Users.InsertOnSubmit(user);
                db.SubmitChanges();
            }
        }

        [Fact]
        public void SetupCreatesTheSchemaSavesTheConnectionAndAddsTheFirstAdmin()
        {
            // With the connection file gone, any setup page first sends the user to the connection
            // page.
            File.Delete(Path.Combine(SettingsService.CommonDataForlder, "ConnectionData.xml"));
            var alice = new Browser("alice");
            alice.Get("/Pages/Setup/AddAdmin.aspx");
            Assert.EndsWith("/pages/Setup/AddDbConnection.aspx", alice.Url);
            string name = NewDatabase("WebSetup");

            // A blank server name is refused with a prompt.
            alice.Click("btnSubmit", "tbxServerName", "", "tbxDatabaseName", name, "tbxLogin", "sa", "tbxPassword", "Secret1");
            Assert.Contains("Please enter the server name", alice.Html);
            // A wrong password keeps the user on the connection page with a message about the
            // credentials.
            alice.Click("btnSubmit", "tbxServerName", Server, "tbxDatabaseName", name, "tbxLogin", "sa", "tbxPassword", "wrong");
            Assert.Contains("credentials are correct", alice.Html);
            Assert.EndsWith("AddDbConnection.aspx", alice.Url);

            // Valid details save the connection, build the schema with the Load Task Files task,
            // make the visiting user the only admin and turn email notifications off; Trail holds
            // every URL the browser passed through, so the redirect is found among them.
            alice.Click("btnSubmit", "tbxServerName", Server, "tbxDatabaseName", name, "tbxLogin", "sa", "tbxPassword", "Secret1");
            Assert.Contains(alice.Trail, m => m.EndsWith("/pages/Running/Tasks.aspx"));
            Assert.Equal(name, new SettingsService().Load<ConnectionData>().Database);
            using (var db = new AutomationDataContext())
            {
                Assert.Contains(db.Tasks, m => m.ContractName == SettingsService.LoadTaskFilesContractName);
                Assert.Equal((int)RoleID.Admin, db.Users.Single().UserRoles.Single().RoleID);
                Assert.Equal("alice", db.Users.Single().UserName);
            }
            Assert.True(new SettingsService().GetSetting<bool>(SettingStructure.Application.Column.NoEmailNotifications));
        }

        [Fact]
        public void TransferCopiesEveryTableIntoTheNewDatabase()
        {
            // Fresh database with one admin, a task, a schedule and a grant, so that each copied
            // table has rows.
            Create();
            AddUser("alice", RoleID.Admin);
            int taskID = AddTask("Transferred", "web.transfer", "<TaskOptions />", "{\"Input\":\"x\"}");
            using (var db = new AutomationDataContext())
            {
                var schedule = new Schedule { ScheduleName = "moved", ScheduleTypeID = 1, Created = DateTime.Now, OccursOnceTime = DateTime.Now, StartingAt = DateTime.Now, EndingAt = DateTime.Now, ScheduleOptionsXml = "<Options />", OptionsJson = "{}" };
                var scheduleTask = new ScheduleTask { TaskID = taskID, ScheduleTaskName = "moved", PriorityID = 3, Created = DateTime.Now, Enabled = true };
                scheduleTask.TaskSchedules.Add(new TaskSchedule { Schedule = schedule });
                db.ScheduleTasks.InsertOnSubmit(scheduleTask);
                db.TaskUsers.InsertOnSubmit(new TaskUser { TaskID = taskID, UserID = db.Users.Single(m => m.UserName == "alice").UserID, CanRun = true });
                db.SubmitChanges();
            }
            // The old connection string is kept so the source can still be read after the switch.
            string before = ConnString.Automation, name = NewDatabase("WebTransfer");

            var alice = new Browser("alice");
            alice.Get("/pages/Setup/AddDbConnection.aspx");
            // The transfer box asks for the current data to be copied into the new database.
            alice.Click("btnSubmit", "tbxDatabaseName", name, "tbxPassword", "Secret1", "cbTransferDb", "on");

            Assert.Contains(alice.Trail, m => m.EndsWith("/pages/Running/Tasks.aspx"));
            Assert.Equal(name, new SettingsService().Load<ConnectionData>().Database);
            using (var source = new AutomationDataContext(before))
            using (var target = new AutomationDataContext())
            {
                // Row counts must match table by table, and the schedule's XML and JSON options
                // must arrive unchanged.
                Assert.Equal(source.Users.Count(), target.Users.Count());
                Assert.Equal(source.UserRoles.Count(), target.UserRoles.Count());
                Assert.Equal(source.TaskCategories.Count(), target.TaskCategories.Count());
                Assert.Equal(source.Tasks.Count(), target.Tasks.Count());
                Assert.Equal(source.TaskParameters.Count(), target.TaskParameters.Count());
                Assert.Equal(source.TaskUsers.Count(), target.TaskUsers.Count());
                Assert.Equal(source.Settings.Count(), target.Settings.Count());
                Assert.Equal(source.TaskSchedules.Count(), target.TaskSchedules.Count());
                Assert.Equal(source.ScheduleTasks.Count(), target.ScheduleTasks.Count());
                var moved = target.Schedules.Single(m => m.ScheduleName == "moved");
                Assert.Equal("<Options />", moved.ScheduleOptionsXml);
                Assert.Equal("{}", moved.OptionsJson);
            }
        }

        [Fact]
        public void AnErrorIsMailedAndShownOnTheMessagePage()
        {
            Create();
            AddUser("alice", RoleID.Admin);
            var alice = new Browser("alice");
            // An unknown page leads to the message page and to a mail whose text names the page.
            alice.Get("/Pages/NoSuchPage.aspx");
            Assert.Contains("/Pages/Error/Message.aspx?errorMessage=", alice.Url);
            Assert.Contains("Automation Interface Error.", alice.Html);
            Assert.Contains(Mails("Automation Web Interface Error"), m => m.Contains("NoSuchPage.aspx"));

            // Without a saved connection no error mail can be made, and the page is still shown.
            var settings = new SettingsService();
            var saved = settings.Load<ConnectionData>();
            File.Delete(Path.Combine(SettingsService.CommonDataForlder, "ConnectionData.xml"));
            try
            {
                alice.Get("/Pages/NoSuchPage.aspx");
                // Trail is searched instead of Url, so the message page counts if it appears at
                // any step.
                Assert.Contains(alice.Trail, m => m.Contains("/Pages/Error/Message.aspx?errorMessage="));
            }
            finally
            {
                // Writes the loaded connection back so the file exists again for later tests.
                settings.Save(saved);
            }
        }

        [Fact]
        public void SetupPagesSendOthersAwayOnceAnAdminExists()
        {
            Create();
            AddUser("alice", RoleID.Admin);
            AddUser("bob", RoleID.User);
            var bob = new Browser("bob");
            // Once an admin exists, a plain user is refused the connection page.
            bob.Get("/pages/Setup/AddDbConnection.aspx");
            Assert.Contains("/Pages/Setup/AccessDenied.aspx", bob.Url);
            Assert.Contains("Access is denied for the current user role.", bob.Html);
            var page = new Browser("alice");
            page.Get("/pages/Setup/AddDbConnection.aspx");
            string before = new SettingsService().Load<ConnectionData>().Database;
            // A plain user's browser built from the admin's loaded page posts the form; it is
            // refused, and the saved database name stays as it was.
            bob = new Browser("bob", page);
            bob.Click("btnSubmit", "tbxDatabaseName", NewDatabase("WebBob"), "tbxPassword", "Secret1");
            Assert.Contains("/Pages/Setup/AccessDenied.aspx", bob.Url);
            Assert.Equal(before, new SettingsService().Load<ConnectionData>().Database);
            var alice = new Browser("alice");
            // With an admin already present, AddAdmin sends the visitor on to the running tasks
            // page.
            alice.Get("/Pages/Setup/AddAdmin.aspx");
            Assert.Contains(alice.Trail, m => m.EndsWith("/pages/Running/Tasks.aspx"));
        }

        [Fact]
        public void ConnectingGoesOnToLocalUrlsOnly()
        {
            var browser = new Browser("alice");
            // A relative path and an absolute URL on the site's own host and port are both
            // followed.
            foreach (string local in new[] { "/Pages/Setup/AccessDenied.aspx?errorMessage=here", "http://127.0.0.1:" + WebSite.Port + "/Pages/Setup/AccessDenied.aspx" })
            {
                browser.Get("/Pages/Common/Connecting.aspx?url=" + Uri.EscapeDataString(local));
                Assert.Contains("/Pages/Setup/AccessDenied.aspx", browser.Url);
            }
            // Another host, protocol-relative and backslash forms all leave the browser on the
            // Connecting page.
            foreach (string other in new[] { "http://example.com/", "//example.com/", "/\\example.com/", "\\example.com/" })
            {
                browser.Get("/Pages/Common/Connecting.aspx?url=" + Uri.EscapeDataString(other));
                Assert.Contains("/Pages/Common/Connecting.aspx", browser.Url);
            }
        }

        [Fact]
        public void TitleImageIsTheLogoUntilACustomImageIsUsed()
        {
            Create();
            var browser = new Browser("alice");
            // The built-in logo file is the expected default response body.
            byte[] logo = File.ReadAllBytes(Path.Combine(Root, "003_AutomationInterface/src/Design/images/Logo.jpg"));
            Assert.Equal(logo, browser.GetBytes("/Design/handler/ShowTitleImage.ashx"));
            var settings = new SettingsService();
            // Storing a custom image alone does not change the default answer.
            settings.SetSetting(SettingStructure.Application.Column.CustomImageContentType, "image/png");
            settings.SetSetting(SettingStructure.Application.Column.CustomImage, new byte[] { 1, 2, 3 });
            Assert.Equal(logo, browser.GetBytes("/Design/handler/ShowTitleImage.ashx"));
            // custom=use asks for the stored image whatever UseCustomImage holds.
            Assert.Equal(new byte[] { 1, 2, 3 }, browser.GetBytes("/Design/handler/ShowTitleImage.ashx?custom=use"));
            settings.SetSetting(SettingStructure.Application.Column.UseCustomImage, true);
            // Once UseCustomImage is set, the plain URL returns the custom image too, and the
            // lower-case path shows that the handler URL matches regardless of case.
            Assert.Equal(new byte[] { 1, 2, 3 }, browser.GetBytes("/design/handler/ShowTitleImage.ashx"));
        }
    }
}
