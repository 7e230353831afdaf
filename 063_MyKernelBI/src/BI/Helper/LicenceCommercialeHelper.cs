/*
 * Checks whether an item's commercial-licence extension is present and usable in a given list of
 * extensions, and copies that extension's inside-publisher details onto the item.
 * HasExtensionValide decrypts the item's product key, finds the extension with exactly that key
 * and rejects it if missing, expired or inactive. SetProprietesInside runs that check and writes
 * the details only when it yields an extension.
 */
using GalroVik.FW.Cryptage;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;


namespace MyKernel.BI.BI.Helper
{
    public static class LicenceCommercialeHelper
    {

        /// <summary>
        /// Indique si on a les extensions actif pour y accéder
        /// </summary>
        public static RetourAvecErreur<ExtensionDTO> HasExtensionValide(this IInfoExtension item, IEnumerable<ExtensionDTO> extensions)
        {

            // Items without a commercial licence skip every check and succeed with a new blank
            // ExtensionDTO.
            if (item.InfoExtension.IsLicenceCommerciale)
            {
                var cleProduit = MyDES.DeCrypter(item.InfoExtension.CleProduitCommericalCrypted);
                // Keys are compared with ==, so the match is ordinal and case-sensitive.
                var extension = extensions.FirstOrDefault(x=>x.CleProduit== cleProduit);
                if(extension is null)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<ExtensionDTO>(null, Traduction.rs_LicenceExtensionNonActive);
                }

                // Expiry is checked before the active flag, so an extension that is both expired
                // and inactive reports the expiry message.
                if (extension.IsLocationExpired)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur(extension, string.Format(Traduction.rs_LicenceExtension0DateExpireePourElement1ContactResponsable, item.InfoExtension.NomExtension, item.InfoExtension.Nom, item.InfoExtension.CoordonneesContactExtension));
                }

                if (!extension.IsActif)
                {

                    return RetourAvecErreurHelper.CreateAvecErreur(extension, string.Format(Traduction.rs_LicenceExtension0NonActiveContactResponsable, item.InfoExtension.NomExtension, item.InfoExtension.CoordonneesContactExtension));
                }

                return RetourAvecErreurHelper.Create(extension);
            }

            return new RetourAvecErreur<ExtensionDTO>(new ExtensionDTO());
        }



        /// <summary>
        /// Mettre à jour les infos de l'extension inside
        /// </summary>
        public static void SetProprietesInside(this IInfoExtension item, IEnumerable<ExtensionDTO> extensions)
        {
            if( item.HasExtensionValide(extensions).TryGetRetour(out var extensionInside))
            {
                item.InfoExtension.SetProprietesInside(extensionInside.IsInside,extensionInside.CleEditeurInside,extensionInside.NomEditeurInside);
                // A null licence id is stored as an empty string.
                item.InfoExtension.IdLicence = extensionInside.ProLicenseId ?? string.Empty;
            }
        }
    }
}
