/*
 * Drives the Admin pages over HTTP with the Browser helper against the site kept up by
 * WebRunningHistoryTests.Site. Each test checks both the returned HTML and the stored result
 * through AutomationDataContext or SettingsService. Some tests also start the service or restart
 * the site with their shell scripts, and they stop or restart them in finally blocks. xUnit builds
 * a new instance for each test, so each one gets its own settings field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// The Admin pages (users, e-mail, service, design, product information) through HTTP.
    /// </summary>
    public class WebAdminTests : IClassFixture<WebRunningHistoryTests.Site>
    {
        /// <summary>
        /// These scripts take "start" or "stop"; the site script also takes the port.
        /// </summary>
        static readonly string SiteScript = Path.Combine(Root, "003_AutomationInterface/site.sh");
        static readonly string Service = Path.Combine(Root, "001_AutomationService/service.sh");
        // A 1x1 GIF.
        static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
        readonly SettingsService settings = new SettingsService();

        /// <summary>
        /// LoadWith fetches UserRoles with the user, so the roles can still be read after the
        /// context is disposed. The method returns null when no user has that name.
        /// </summary>
        static User Find(string name)
        {
            using (var db = new AutomationDataContext())
            {
                var options = new System.Data.Linq.DataLoadOptions();
                options.LoadWith<User>(m => m.UserRoles);
                db.LoadOptions = options;
                return db.Users.SingleOrDefault(m => m.UserName == name);
            }
        }

        /// <summary>The opening tag and cells of the grid row that holds a cell with this text.</summary>
        static string RowHtml(string html, string cell)
        {
            // The (?:(?!</tr>).)* parts keep the match inside one row, and Singleline lets them
            // cross line breaks. The cell text must stand alone between > and <.
            return Regex.Match(html, "<tr[^>]*>(?:(?!</tr>).)*>\\s*" + Regex.Escape(cell) + "\\s*<(?:(?!</tr>).)*", RegexOptions.Singleline).Value;
        }

        [Fact]
        public void UsersAreAddedWithARoleEditedAndDeleted()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/Users.aspx");
            alice.PostBack("InitInsertButton");
            // A new user saved with the Developer role; the asserts show that row shown with
            // color:Red.
            alice.Click("btnUpdate", "tbxUserName", "carol", "tbxFirstName", "Carol", "rcbRole", alice.Option("rcbRole", "Developer"));
            Assert.Contains("color:Red", RowHtml(alice.Html, "carol"));
            Assert.Equal((int)RoleID.Developer, Find("carol").UserRoles.Single().RoleID);

            alice.PostBack("InitInsertButton");
            // A second user with the same user name is rejected with the message, and the database
            // still holds one such user.
            alice.Click("btnUpdate", "tbxUserName", "carol", "tbxFirstName", "Other", "tbxLastName", "Person", "rcbRole", alice.Option("rcbRole", "User"));
            Assert.Contains("User name or combination first name + last name already exists", alice.Html);
            using (var db = new AutomationDataContext()) Assert.Equal(1, db.Users.Count(m => m.UserName == "carol"));

            alice.PostBack(alice.Row("carol", "EditButton"));
            // The edit adds a last name and an e-mail and changes the role to User. The row then
            // loses color:Red and shows User.
            alice.Click("btnUpdate", "tbxLastName", "Tester", "tbxEmail", "carol@example.test", "rcbRole", alice.Option("rcbRole", "User"));
            Assert.DoesNotContain("color:Red", RowHtml(alice.Html, "carol"));
            Assert.Contains(">User<", RowHtml(alice.Html, "carol"));
            var carol = Find("carol");
            Assert.Equal("carol@example.test", carol.Email);
            Assert.Equal("Tester", carol.LastName);
            Assert.Equal((int)RoleID.User, carol.UserRoles.Single().RoleID);

            alice.PostBack(alice.Row("carol", "lbDelete"));
            // After the delete, the row no longer exists on the page or in the database.
            Assert.Null(alice.Row("carol", "EditButton"));
            Assert.Null(Find("carol"));
        }

        [Fact]
        public void AnAdminCanNeitherRenameNorDemoteNorDeleteThemself()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/Users.aspx");
            alice.PostBack(alice.Row("alice", "EditButton"));
            // Renaming, demoting and deleting one's own account each return a message, and the
            // admin role stays in place.
            alice.Click("btnUpdate", "tbxUserName", "alice2");
            Assert.Contains("User cannot change User Name for himself", alice.Html);
            alice.PostBack(alice.Row("alice", "EditButton"));
            alice.Click("btnUpdate", "rcbRole", alice.Option("rcbRole", "Developer"));
            Assert.Contains("Admin user cannot change role for himself", alice.Html);
            alice.PostBack(alice.Row("alice", "lbDelete"));
            Assert.Contains("User cannot delete himself", alice.Html);
            Assert.Equal((int)RoleID.Admin, Find("alice").UserRoles.Single().RoleID);
        }

        [Fact]
        public void FinishUpUserSetupLeadsToUsersAndOthersAreDeniedTheAdminPages()
        {
            using (var db = new AutomationDataContext())
            {
                // An admin user inserted straight into the database with no names. The Tasks page
                // offers it the "finish up user setup" link.
                var dave = new User { UserName = "dave", Active = true };
                dave.UserRoles.Add(new UserRole { RoleID = (int)RoleID.Admin });
                db.Users.InsertOnSubmit(dave);
                db.SubmitChanges();
            }
            var browser = new Browser("dave");
            browser.Get("/Pages/Running/Tasks.aspx");
            string link = Regex.Match(browser.Html, "href=\"([^\"]*)\"[^>]*>finish up user setup<").Groups[1].Value;
            browser.Get(link);
            // The link lands on the lowercase /pages/admin/ path, where the new user's row can be
            // edited.
            Assert.EndsWith("/pages/admin/Users.aspx", browser.Url);
            Assert.NotNull(browser.Row("dave", "EditButton"));

            var bob = new Browser("bob");
            foreach (string page in new[] { "Users", "ConfigEmail", "ConfigService", "Design", "ProductInfo" })
            {
                bob.Get("/Pages/Admin/" + page + ".aspx");
                Assert.Contains("/Pages/Setup/AccessDenied.aspx", bob.Url);
            }
            // A non-admin user is sent to AccessDenied on every Admin page, also when the path is
            // written in lowercase.
            bob.Get("/pages/admin/Users.aspx");
            Assert.Contains("/Pages/Setup/AccessDenied.aspx", bob.Url);
        }

        [Fact]
        public void EmailSettingsAreSavedTestedAndUsedByTheNextRun()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/ConfigEmail.aspx");
            alice.Click("btnSubmit", "rtbLogin", "web.sender", "rtbPassword", "web-secret", "rtbDefaultfromEmail", "web.from@example.test",
                "rtbDefaultToEmail", "web.to@example.test", "rtbDefaultErrorEmail", "web.errors@example.test", "rtbDefaultStartSubject", "Web start [TaskName]",
                "rtbDefaultSuccessSubject", "Web done [TaskName]", "rtbDefaultFailureSubject", "Web failed [TaskName]", "cbNoTaskLog", "on", "tbEmailFooter", "Regards");
            Assert.Contains("Email configuration info has been updated", alice.Html);
            var saved = settings.GetSetting<EmailSetting>(SettingStructure.Application.Column.EmailSettings);
            // The password is stored encrypted; Decrypt must give back what was typed.
            Assert.NotEqual("web-secret", saved.Password);
            Assert.Equal("web-secret", Encryption.Decrypt(saved.Password));

            alice.Get("/Pages/Admin/ConfigEmail.aspx");
            foreach (string shown in new[] { "value=\"web.sender\"", "value=\"web.errors@example.test\"", "value=\"Web failed [TaskName]\"" })
            {
                Assert.Contains(shown, alice.Html);
            }
            // The reloaded form shows the saved fields but never the password.
            Assert.DoesNotContain("web-secret", alice.Html);
            Assert.Matches("<input[^>]*cbNoTaskLog\"[^>]*checked", alice.Html);
            Assert.Matches(">(\r?\n)?Regards</textarea>", alice.Html);

            alice.Click("btnSendTestEmail");
            Assert.Contains("Test email was sent to default email address", alice.Html);
            // Submitting without a password field keeps the stored password unchanged.
            alice.Click("btnSubmit", "tbEmailFooter", "Regards");
            Assert.Equal("web-secret", Encryption.Decrypt(settings.GetSetting<EmailSetting>(SettingStructure.Application.Column.EmailSettings).Password));
            // Mails filters the captured mail by subject. The test mail goes to the default To
            // address and is sent as the saved login.
            Assert.Contains(Mails("Test email from Task Automation System"), m => m.Contains("X-Envelope-To: web.to@example.test") && m.Contains("X-Authenticated-User: web.sender"));

            alice.PostBack("cbDisableNotifications", "", "cbDisableNotifications", "on");
            Assert.True(settings.GetSetting<bool>(SettingStructure.Application.Column.NoEmailNotifications));
            // A null value leaves the checkbox out of the post, the way an unchecked box is sent,
            // and this clears the setting.
            alice.PostBack("cbDisableNotifications", "", "cbDisableNotifications", null);
            Assert.False(settings.GetSetting<bool>(SettingStructure.Application.Column.NoEmailNotifications));

            // Runs a task with one extra user. The start and done subjects replace [TaskName] with
            // the task name and use the saved sender and From address.
            long run = QueueSleeper("WebMailed", 0);
            AddTaskUser(Reload(run).TaskID, "mailed.user@example.test");
            RunTask(run);
            Assert.Contains(Mails("Web start WebMailed"), m => m.Contains("X-Authenticated-User: web.sender") && m.Contains("From: web.from@example.test"));
            Assert.Contains(Mails("Web done WebMailed"), m => m.Contains("X-Envelope-To: mailed.user@example.test"));
        }

        [Fact]
        public void ServiceSettingsAreSavedAndTakenUpByTheRunningService()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/ConfigService.aspx");
            // The polling field is in seconds, so "1" is 1000 ms. With MaxProcesses 1 and
            // MachineToRun set to another machine, nothing may start.
            alice.Click("btnSubmit", "rntbMaxProcesses", "1", "rntbPollingF", "1", "rtbMachineToRun", "OTHERBOX");
            Assert.Contains("Updated", alice.Html);
            alice.Get("/Pages/Admin/ConfigService.aspx");
            Assert.Contains("value=\"OTHERBOX\"", alice.Html);
            // The API queues a run ready to start; a submitted one starts only in a free process slot.
            long first = QueueSleeper("WebServiceSleeper", 4), second = AddRun(Reload(first).TaskID, StatusID.Submitted).RunID;

            Run("bash", Service + " start", Root, 30);
            try
            {
                // After three seconds the run still has no process, because the machine does not
                // match.
                System.Threading.Thread.Sleep(3000);
                Assert.Null(Reload(first).ProcessID);
                // Only MachineToRun is cleared. The running service must reload it before the
                // first run gets a process.
                alice.Click("btnSubmit", "rtbMachineToRun", "");
                WaitFor(() => Reload(first).ProcessID != null, 30);
                System.Threading.Thread.Sleep(2000);
                // The first run sleeps 4 seconds and holds the single slot, so the second run
                // waits until the first completes.
                Assert.Null(Reload(second).ProcessID);
                WaitFor(() => Reload(first).StatusID == (byte)StatusID.Completed && Reload(second).ProcessID != null, 30);
            }
            finally
            {
                Run("bash", Service + " stop", Root, 30);
                settings.DeleteSettingColumn(SettingSet.Application, 1, SettingStructure.Application.Column.AutomationServiceProperties);
            }
        }

        [Fact]
        public void AFractionalProcessCountIsKeptAsAWholeNumber()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/ConfigService.aspx");
            // 2.6 processes are stored as 3, and 2.5 seconds of polling as 2500 ms.
            alice.Click("btnSubmit", "rntbMaxProcesses", "2.6", "rntbPollingF", "2.5");
            alice.Get("/Pages/Admin/ConfigService.aspx");
            Assert.Matches("rntbMaxProcesses\"[^>]*value=\"3\"|value=\"3\"[^>]*rntbMaxProcesses\"", alice.Html);
            string properties = settings.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);
            Assert.Equal(3, settings.GetOptionJson<int>(SettingStructure.Application.Column.MaxProcesses, properties));
            Assert.Equal(2500, settings.GetOptionJson<int>(SettingStructure.Application.Column.PollingFrequencyMS, properties));
            // A submit without these fields keeps 2500. A blank polling field falls back to
            // SettingsService.PollingFrequencyMS.
            alice.Click("btnSubmit");
            properties = settings.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);
            Assert.Equal(2500, settings.GetOptionJson<int>(SettingStructure.Application.Column.PollingFrequencyMS, properties));
            alice.Click("btnSubmit", "rntbPollingF", "");
            Assert.Contains("Updated", alice.Html);
            properties = settings.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);
            Assert.Equal(SettingsService.PollingFrequencyMS, settings.GetOptionJson<int>(SettingStructure.Application.Column.PollingFrequencyMS, properties));
            // The properties are deleted so later tests run with the defaults.
            settings.DeleteSettingColumn(SettingSet.Application, 1, SettingStructure.Application.Column.AutomationServiceProperties);
        }

        [Fact]
        public void DesignSetsTheSkinTheTitleImageAndTheTitle()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/Design.aspx");
            // The chosen skin is applied on this page and on the other pages.
            alice.PostBack("rcbSkin", "", "rcbSkin", alice.Option("rcbSkin", "Sunset"));
            Assert.Contains("id=\"RadSkin_Sunset\"", alice.Html);
            Assert.Contains("selected=\"selected\">Sunset<", alice.Html);
            alice.Get("/Pages/Running/Tasks.aspx");
            Assert.Contains("id=\"RadSkin_Sunset\"", alice.Html);

            alice.Get("/Pages/Admin/Design.aspx");
            alice.Upload("fuPicture", "logo.gif", "image/gif", Gif, "btnUpload");
            byte[] image;
            string type;
            using (var client = new WebClient())
            {
                // Basic credentials for the same user with an empty password, because the download
                // goes through WebClient instead of Browser.
                client.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:"));
                image = client.DownloadData("http://127.0.0.1:" + WebSite.Port + "/Design/handler/ShowTitleImage.ashx?custom=use");
                type = client.ResponseHeaders["Content-Type"];
            }
            // A PNG scaled to the logo height: IHDR holds the width and height at bytes 16-23.
            Assert.Equal("PNG", Encoding.ASCII.GetString(image, 1, 3));
            Assert.StartsWith("image/png", type);
            // The height is read big-endian from bytes 20-23 and must be 60.
            Assert.Equal(60, (image[20] << 24) | (image[21] << 16) | (image[22] << 8) | image[23]);
            // Without custom=use the handler returns another image until the custom title image is
            // turned on.
            Assert.NotEqual(image, alice.GetBytes("/Design/handler/ShowTitleImage.ashx"));

            alice.PostBack("cbCustomTitleImage", "", "cbCustomTitleImage", "on");
            Assert.Equal(image, alice.GetBytes("/Design/handler/ShowTitleImage.ashx"));
            // The title is saved to CustomTitle, shown on other pages, and refilled on the Design
            // page.
            alice.PostBack("lbApplyTitle", "", "rtbTitle", "Night Shift");
            Assert.Equal("Night Shift", settings.GetSetting<string>(SettingStructure.Application.Column.CustomTitle));
            alice.Get("/Pages/History/Log.aspx");
            Assert.Matches("lblTitle\"[^>]*>Night Shift<", alice.Html);
            alice.Get("/Pages/Admin/Design.aspx");
            Assert.Contains("value=\"Night Shift\"", alice.Html);
            Assert.Matches("<input[^>]*cbCustomTitleImage\"[^>]*checked", alice.Html);
        }

        [Fact]
        public void OnlyAGifJpegOrPngIsTakenAsTheTitleImage()
        {
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/Design.aspx");
            byte[] before = settings.GetSetting<byte[]>(SettingStructure.Application.Column.CustomImage, null);
            string html = alice.Upload("fuPicture", "logo.bmp", "image/bmp", Gif, "btnUpload");
            Assert.Contains("Please select image file of type jpg, gif or png", html);
            // A BMP upload is refused with the message, and the stored image is unchanged.
            Assert.Equal(before, settings.GetSetting<byte[]>(SettingStructure.Application.Column.CustomImage, null));
        }

        [Fact]
        public void ProductInformationShowsTheTrialAndWithoutItTheExpiredStateInRed()
        {
            CheckInfo info;
            Product.Check(out info);
            var alice = new Browser("alice");
            alice.Get("/Pages/Admin/ProductInfo.aspx");
            // The page shows the same trial message as Product.Check in green, with its RegCode
            // and Token.
            Assert.Matches("color:Green;\">" + Regex.Escape(info.Message) + "<", alice.Html);
            Assert.Contains("will expire in", info.Message);
            Assert.Contains(">" + info.RegCode + "<", alice.Html);
            Assert.Contains("value=\"" + info.Token + "\"", alice.Html);

            Run("bash", SiteScript + " stop " + WebSite.Port, Root, 60);
            try
            {
                var start = new ProcessStartInfo("bash", SiteScript + " start " + WebSite.Port) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true };
                // A new empty registry folder for the restarted site, so no trial is registered
                // there.
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "no-trial-" + Guid.NewGuid().ToString("N"))).FullName;
                using (var process = Process.Start(start))
                {
                    // Standard output is read to the end before WaitForExit, so a full pipe cannot
                    // block the script.
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit(60000);
                }
                alice.Get("/Pages/Admin/ProductInfo.aspx");
                // Without the trial, the page shows the expired message in red.
                Assert.Contains("color:Red;\">Your activation period has expired.<", alice.Html);
            }
            finally
            {
                // The site is restarted with the normal environment and its trial, whatever the
                // assertions did.
                Run("bash", SiteScript + " stop " + WebSite.Port, Root, 60);
                Run("bash", SiteScript + " start " + WebSite.Port, Root, 60);
            }
        }
    }
}
