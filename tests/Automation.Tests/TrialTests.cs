/*
 * Installs the product in-process the way a setup program does: Install, then Commit on one shared
 * state table. Product.Check is called before and after the install to follow the trial. The
 * assembly attribute tells xUnit to order the test collections with TrialFirst.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using Automation.Foundation;
using InstallSupport;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Automation.Tests.TrialFirst", "Automation.Tests")]

namespace Automation.Tests
{
    /// <summary>
    /// The test run keeps its own registry (MONO_REGISTRY_PATH), in which no trial is registered
    /// until these tests install the product; they run before every other test class, and the
    /// service tests, which start the service on a database of their own, run last.
    /// </summary>
    public class TrialTests
    {
        /// <summary>
        /// InstallContext takes a null log path and "name=value" arguments. The same state table
        /// passes through Install and Commit and is returned for the test to inspect.
        /// </summary>
        public static Hashtable Install(params string[] commandLine)
        {
            var installer = new Installer1 { Context = new InstallContext(null, commandLine) };
            var state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);
            return state;
        }

        private static string StoredValue()
        {
            // The registry value under SettingsService.KeyKey. Comparing it across installs shows
            // whether a later install rewrote it.
            return Foundation.Common.RegEdit.Read(SettingsService.KeyKey, true);
        }

        [Fact]
        public void InstallRegistersTheTrialOnceAndProductCheckCountsIt()
        {
            CheckInfo info;
            // Before any install, the check fails with -1 days left, no active date, and the
            // expired message in red.
            Assert.False(Product.Check(out info));
            Assert.Equal(-1, info.Left);
            Assert.Null(info.ActiveDate);
            Assert.Equal("Your activation period has expired.", info.Message);
            Assert.Equal("Red", info.MesageColor);

            // An install without DP_ProductID throws NullReferenceException, yet the trial value
            // is already registered by then.
            Assert.Throws<NullReferenceException>(() => Install("DP_TargetDir=/opt/automation/"));
            string registered = StoredValue();
            Assert.NotNull(registered);

            // A complete install reports TargetDir in its state and leaves the stored value as the
            // first install wrote it, so the trial is registered only once.
            var state = Install("DP_TargetDir=/opt/automation/", "DP_ProductID={P1}");
            Assert.Equal("/opt/automation/", state["TargetDir"]);
            Assert.Equal(registered, StoredValue());

            Assert.False(Product.Check(out info));
            Assert.False(info.Activated);
            // After registration the product is still not activated, and it counts 60 days from
            // today, shown in green.
            Assert.Equal(60, info.Left);
            Assert.Equal(DateTime.Today.AddDays(60), info.ActiveDate.Value.Date);
            Assert.Equal("Your activation period will expire in 60 days.", info.Message);
            Assert.Equal("Green", info.MesageColor);
        }
    }

    public class TrialFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            // OrderBy is stable: TrialTests sorts to 0, ServiceTests to 2, and every other
            // collection to 1 in its original order.
            return testCollections.OrderBy(m => m.DisplayName.EndsWith(".TrialTests") ? 0 : m.DisplayName.EndsWith(".ServiceTests") ? 2 : 1);
        }
    }
}
