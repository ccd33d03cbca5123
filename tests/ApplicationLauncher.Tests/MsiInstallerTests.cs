using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class MsiInstallerTests
    {
        [Fact]
        public void FindMessageGivesTheTextOfAKnownCodeAndEmptyForAnUnknownOne()
        {
            Assert.Equal("Database could not be opened.", MsiInstaller.MsiInstallerErrors.FindMessage(1619));
            Assert.Equal(string.Empty, MsiInstaller.MsiInstallerErrors.FindMessage(4242));
        }
    }
}
