using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class MsiInstallerTests
    {
        [Fact]
        public void FindMessageGivesTheTextOfAKnownCodeAndEmptyForAnUnknownOne()
        {
            Assert.Equal("Database could not be opened.", MsiInstaller.MsiInstallerErrors.FindMessage(MsiInstaller.MsiInstallerErrors.ERROR_INSTALL_PACKAGE_OPEN_FAILED));
            // An unknown code gives an empty string, not null or an exception.
            Assert.Equal(string.Empty, MsiInstaller.MsiInstallerErrors.FindMessage(4242));
        }
    }
}
