/*
 * Turns an AuthLicenceDTO into a binary persisted string and back. Enregistrer writes each field
 * under a key into a GroupePersistantDico, then serialises it. Charger parses the string into a
 * dictionary and reads each key back. For a field to round-trip, both methods must use the same
 * key resource. Optional dates are written only when set, and the other fields are read with the
 * same defaults that Enregistrer passes.
 */
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.Helper
{
    public static class AuthLicenceHelper
    {
        public static string Enregistrer(this AuthLicenceDTO licence)
        {
            // The group name resource is the same one AuthLicencePermissionsHelper uses, so both
            // serialised forms share a group name.
            GroupePersistantDico groupeParams = new GroupePersistantDico(StringResources.arw(-2049128237));
            groupeParams.AjouterValeur(licence.Id, StringResources.arw(-2049168569));
            groupeParams.AjouterValeur(licence.IdLicence, StringResources.arw(-2049128255));
            // A null date adds no entry, and Charger reads these date keys with
            // GetProprieteDateTimeAndRemove, which is given no default.
            if (licence.DateActivation.HasValue)
                groupeParams.AjouterValeur(licence.DateActivation.Value, StringResources.arw(-2049128207));
            // The third argument, false, matches the default Charger uses when reading this key.
            groupeParams.AjouterValeur(licence.IsLocatif, StringResources.arw(-2049128218), false);
            if (licence.DateFinLocation.HasValue)
                groupeParams.AjouterValeur(licence.DateFinLocation.Value, StringResources.arw(-2049128303));
            if (licence.DateDerniereConnexionOK.HasValue)
                groupeParams.AjouterValeur(licence.DateDerniereConnexionOK.Value, StringResources.arw(-2049128313));
            if (licence.DateDebutOffline.HasValue)
                groupeParams.AjouterValeur(licence.DateDebutOffline.Value, StringResources.arw(-2049128263));
            // The defaults for type and inside, LicenceInside and Non, match the ones Charger uses
            // for the same keys.
            groupeParams.AjouterValeur(licence.Type, StringResources.arw(-2049128366), EnumLicence.LicenceInside);
            groupeParams.AjouterValeur(licence.Inside, StringResources.arw(-2049128383), EnumInside.Non);
            groupeParams.AjouterValeur(licence.CleEditeurInside, StringResources.arw(-2049128372), string.Empty);
            groupeParams.AjouterValeur(licence.NomEditeurInside, StringResources.arw(-2049128346), string.Empty);
            // Converting to the binary group and taking its message gives the string that Charger
            // parses.
            return groupeParams.ToGroupePersistantBinaire().GetMessage();
        }

        public static AuthLicenceDTO Charger(string groupeBinaire)
        {
            // Each read below looks a value up by key and removes it from the dictionary.
            var groupeParams = new GroupePersistantBinaire(groupeBinaire).ToGroupePersistantDico();
            // A missing id gives -1, which is cast to int when the DTO is built.
            var idStoke = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049168569), -1);
            var idLicence = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128255), string.Empty);
            var dateActivation = groupeParams.GetProprieteDateTimeAndRemove(StringResources.arw(-2049128207));
            var isLocatif = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128218), false);
            var dateFinLocation = groupeParams.GetProprieteDateTimeAndRemove(StringResources.arw(-2049128303));
            var dateDerniereConnexionOk = groupeParams.GetProprieteDateTimeAndRemove(StringResources.arw(-2049128313));
            var dateDebutOffline = groupeParams.GetProprieteDateTimeAndRemove(StringResources.arw(-2049128263));
            var type = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128366), EnumLicence.LicenceInside);
            var inside = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128383), defaultValue: EnumInside.Non);
            var cleEditeurInside = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128372), string.Empty);
            var nomEditeurInside = groupeParams.GetProprieteAndRemove(StringResources.arw(-2049128346), string.Empty);
            // The arguments are positional, so their order must follow the AuthLicenceDTO
            // constructor.
            return new AuthLicenceDTO((int)idStoke, idLicence, dateActivation, isLocatif, dateFinLocation, dateDerniereConnexionOk, dateDebutOffline, type, inside, cleEditeurInside, nomEditeurInside);
        }
    }
}
