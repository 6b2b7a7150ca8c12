using Automation.Foundation;
using Xunit;

namespace Automation.Tests
{
    /// <summary>
    /// The test run keeps its own registry (MONO_REGISTRY_PATH), in which no trial is registered.
    /// </summary>
    public class TrialTests
    {
        [Fact]
        public void ProductCheckWithoutRegistrationReportsAnExpiredTrial()
        {
            CheckInfo info;
            Assert.False(Product.Check(out info));
            Assert.False(info.Activated);
            Assert.Equal(-1, info.Left);
            Assert.Null(info.ActiveDate);
            Assert.Equal("Your activation period has expired.", info.Message);
            Assert.Equal("Red", info.MesageColor);
        }
    }
}
