/*
 * Serialises the permission view of a licence to a binary string and back. It uses the same group
 * name and key resources as AuthLicenceHelper but leaves out the id, rental and last-connection
 * fields. Charger rebuilds the licence as an AuthLicenceToken whose status is set to Reussie,
 * because Enregistrer stores no status.
 */
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.Helper
{
    public static class AuthLicencePermissionsHelper
    {
        public static string Enregistrer(this IAuthLicencePermissions licence)
        {
            GroupePersistantDico groupeParams = new GroupePersistantDico(StringResources.arw(-2049128237));
            groupeParams.AjouterValeur(licence.IdLicence, StringResources.arw(-2049128255));
            // Each date is written only when it has a value; Charger reads both date keys with no
            // default.
            if (licence.DateActivation.HasValue)
                groupeParams.AjouterValeur(licence.DateActivation.Value, StringResources.arw(-2049128207));
            if (licence.DateDebutOffline.HasValue)
                groupeParams.AjouterValeur(licence.DateDebutOffline.Value, StringResources.arw(-2049128263));
            // These defaults match the ones Charger passes for the same keys.
            groupeParams.AjouterValeur(licence.Type, StringResources.arw(-2049128366), EnumLicence.LicenceInside);
            groupeParams.AjouterValeur(licence.Inside, StringResources.arw(-2049128383), EnumInside.Non);
            groupeParams.AjouterValeur(licence.CleEditeurInside, StringResources.arw(-2049128372), string.Empty);
            groupeParams.AjouterValeur(licence.NomEditeurInside, StringResources.arw(-2049128346), string.Empty);
            return groupeParams.ToGroupePersistantBinaire().GetMessage();
        }

        public static IAuthLicencePermissions Charger(string groupeBinaire)
        {
            var groupeParams = new GroupePersistantBinaire(groupeBinaire).ToGroupePersistantDico();
            // A missing licence id comes back as an empty string.
            var idLicence = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128255), string.Empty);
            var dateActivation = groupeParams.GetProprieteDateTimeAndRemove(StringResources.arw(-2049128207));
            var dateDebutOffline = groupeParams.GetProprieteDateTimeAndRemove(StringResources.arw(-2049128263));
            var type = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128366), EnumLicence.LicenceInside);
            var inside = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128383), defaultValue: EnumInside.Non);
            var cleEditeurInside = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128372), string.Empty);
            var nomEditeurInside = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128346), string.Empty);
            // The concrete type returned is AuthLicenceToken, so callers get the
            // IAuthLicencePermissions view of a token.
            return new MyKernel.BI.BI.Classe.AuthLicenceToken(idLicence, dateActivation, dateDebutOffline, type, inside, cleEditeurInside, nomEditeurInside, EnumErreurLicenceLocatives.Reussie);
        }
    }
}
