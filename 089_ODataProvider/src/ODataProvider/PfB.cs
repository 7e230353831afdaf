// PfB, the operation that TypeResolver registers for
// MELMETRO.COREOPS.INSTALLLICENSE (087 registers its licence download there, 088 its RegistrationActivator). 089 holds
// no class of that role; this one stands in for the licence installation and always refuses, as LicenseChecker
// refuses every key: it installs nothing and makes no key.
using System.ComponentModel;

namespace ODataProvider {
    internal sealed class PfB : CommandBase {
        public void Execute(IStreamContext context) {
            throw new LicenseException(typeof(ODataConnection2), null, "No license can be installed for the OData data provider.");
        }
    }
}
