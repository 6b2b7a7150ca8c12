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
    }
}
