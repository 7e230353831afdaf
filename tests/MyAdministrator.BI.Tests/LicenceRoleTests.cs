using MyAdministrator.BI.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The licence rules of each role, checked on the licences that a line of the licence import gives.</summary>
    public class LicenceRoleTests
    {
        [Fact]
        public void DesLicencesCompatiblesNeDonnentAucuneErreur()
        {
            var licences = new LicenceOwnerLight(isLicenceManager: true, isLicenceViewer: false, isLicenceCenter: true, isLicenceManagerRent: false, isLicenceViewerRent: false, isLicenceCenterRent: false);

            Assert.Empty(LicenceRoleHelper.BuildLicenceErrors(licences, true));
        }

        [Fact]
        public void UneLicenceActiveDansSesDeuxModesEstRefuseeDansChacun()
        {
            var managerDeuxModes = new LicenceOwnerLight(true, false, false, true, false, false);
            var centerDeuxModes = new LicenceOwnerLight(false, false, true, false, false, true);
            var managerEtViewer = new LicenceOwnerLight(true, true, false, false, false, false);

            Assert.Equal(2, LicenceRoleHelper.BuildLicenceErrors(managerDeuxModes, false).Count());
            Assert.Equal(2, LicenceRoleHelper.BuildLicenceErrors(centerDeuxModes, false).Count());
            Assert.Equal(2, LicenceRoleHelper.BuildLicenceErrors(managerEtViewer, true).Count());
        }
    }
}
