/*
 * Checks data access on the product's schema: queuing runs with values, queuing from a schedule,
 * the settings store in XML and binary form, and how SQL errors and missing databases reach the
 * caller. Runs are queued through TestEnvironment and ServiceMethods, then the stored rows are
 * read back through AutomationDataContext. Stored values are compared with
 * Serialization.SerializeToString output, so a value is expected to be stored exactly as that
 * method writes it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.API;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// The product's data access through the SQL Server stand-in, on the schema its scripts create.
    /// </summary>
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            Assert.NotNull(Database);
        }

        static Dictionary<string, string> Values(long runID)
        {
            using (var db = new AutomationDataContext())
            {
                // Maps each parameter row of the run to its serialized value, keyed by the member
                // name of its task parameter; ToDictionary throws if two rows share a member name.
                return db.RunParameters.Where(m => m.RunID == runID).ToDictionary(m => m.TaskParameter.ObjectMemberName, m => m.ParameterXml);
            }
        }

        [Fact]
        public void RunTaskAndRunScheduleQueueRunsWithTheirOwnValues()
        {
            // Two parameters, count as Int and name as String; their order decides which value
            // each position fills.
            int taskID = AddTask("Values", "db.values", null, null, Parameter("count", ParameterDataTypeID.Int), Parameter("name", ParameterDataTypeID.String));
            long byValue = TestEnvironment.Queue(taskID, 42, "queued");

            Assert.Equal(Serialization.SerializeToString(42), Values(byValue)["count"]);
            Assert.Equal(Serialization.SerializeToString("queued"), Values(byValue)["name"]);

            // ScheduleTask assigns values by ListOrder, so 7 goes to count and "scheduled" to
            // name.
            int scheduleTaskID = RunnerTests.ScheduleTask(taskID, "values schedule", 7, "scheduled");
            Assert.True(new ServiceMethods().RunSchedule(scheduleTaskID));
            long scheduled = LastRun(taskID);

            Assert.Equal(Serialization.SerializeToString("scheduled"), Values(scheduled)["name"]);
            // Reading the first run again shows the scheduled run got its own parameter rows and
            // left the queued run's values unchanged.
            Assert.Equal(Serialization.SerializeToString("queued"), Values(byValue)["name"]);
            using (var db = new AutomationDataContext())
            {
                var log = db.RunLogs.Single(m => m.RunID == scheduled);
                Assert.Equal((byte)StatusID.Queued, log.StatusID);
                Assert.Equal(scheduleTaskID, log.ScheduleTaskID);
            }
            // A name that matches no parameter makes RunTask by name return false, and two
            // parameter IDs with only one value make RunTask by ID return false.
            Assert.False(new ServiceMethods().RunTask("Values", new[] { "missing" }, new object[] { 1 }));
            Assert.False(new ServiceMethods().RunTask(taskID, new[] { 1, 2 }, new object[] { 1 }));
        }

        [Fact]
        public void SettingsAreStoredAsXmlOrBinaryAndRead()
        {
            var settings = new SettingsService();
            // The first setting is stored as XML; the second passes true to be stored in binary
            // form.
            settings.SetSetting(SettingSet.Task, 77, "Plain", new List<HttpHeader> { new HttpHeader { Name = "A", Value = "1" } });
            settings.SetSetting(SettingSet.Task, 77, "Binary", new List<TaskFile> { new TaskFile { FileName = "f.dll", Content = new byte[] { 9 } } }, true);

            Assert.Equal("1", settings.GetSetting<List<HttpHeader>>(SettingSet.Task, 77, "Plain").Single().Value);
            // The binary setting is read back with the same true flag it was written with.
            Assert.Equal(new byte[] { 9 }, settings.GetSetting<List<TaskFile>>(SettingSet.Task, 77, "Binary", true).Single().Content);
            Assert.True(settings.Exists(SettingSet.Task, 77, "Binary"));
            // A key with no such setting returns the given fallback.
            Assert.Equal("fallback", settings.GetSetting(SettingSet.Task, 78, "Plain", "fallback"));

            // Writing the same name again replaces the stored list, even with a value of another
            // type.
            settings.SetSetting(SettingSet.Task, 77, "Plain", 5);
            Assert.Equal(5, settings.GetSetting<int>(SettingSet.Task, 77, "Plain"));
            // Deleting the set for 77 removes Plain as well, so Exists turns false.
            settings.DeleteSettingSet(SettingSet.Task, 77);
            Assert.False(settings.Exists(SettingSet.Task, 77, "Plain"));
        }

        [Fact]
        public void BadStatementsAndMissingDatabasesReachTheCaller()
        {
            using (var db = new AutomationDataContext())
            {
                // ExecuteCommand on a missing table lets SqlException through, and its message
                // names the table; both sides are lowercased so casing doesn't matter.
                var error = Assert.Throws<SqlException>(() => db.ExecuteCommand("SELECT [Nothing] FROM [dbo].[nas_NoSuchTable]"));
                Assert.Contains("nas_nosuchtable", error.Message.ToLower());
                // DatabaseExists still reports true on the same context after the failed command.
                Assert.True(db.DatabaseExists());
            }
            var data = new SettingsService().Load<ConnectionData>();
            // Builds a connection string from the stored server and login, the decrypted password
            // and a new random database name, so it points at a database that was never created.
            string missing = string.Format(AppConnection.SqlServerMask, data.Server, "NeverCreated" + Guid.NewGuid().ToString("N"), data.Login, Encryption.UnprotectString(data.Password));
            using (var db = new AutomationDataContext(missing))
            {
                Assert.False(db.DatabaseExists());
            }
        }
    }
}
