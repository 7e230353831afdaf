/*
 * Converts between ExtensionDTO and Extension in both directions as extension methods.
 * FabriquerFromDTO relies on Extension's internal setters for Id and the two keys, so it must stay
 * in Extension's assembly. ToDTO feeds the properties into the positional ExtensionDTO
 * constructor.
 */
using MyIdentity.BI.DTO;
using System;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.Classe
{
    public static class ExtensionHelper
    {
        /// <summary>
        /// Copies field by field. ProLicenseId drives Extension.IsActif, so an empty value here
        /// yields an inactive extension. A null extensionDTO throws NullReferenceException at the
        /// first member access.
        /// </summary>
        public static Extension FabriquerFromDTO(this ExtensionDTO extensionDTO)
        {
            Extension extension = new Extension();
            extension.SetId(extensionDTO.Id);
            extension.SetProductKey(extensionDTO.CleProduit);
            extension.SetLicenceKey(extensionDTO.CleLicence);
            extension.Commentaire = extensionDTO.Commentaire;
            extension.Nom = extensionDTO.Nom;
            extension.NomServeur = extensionDTO.NomServeur;
            extension.NomProjet = extensionDTO.NomProjet;
            extension.ProLicenseId = extensionDTO.ProLicenseId;
            extension.DateFinLocation = extensionDTO.DateFinLocation;
            extension.CleEditeurInside = extensionDTO.CleEditeurInside;
            extension.NomEditeurInside = extensionDTO.NomEditeurInside;
            extension.IsInside = extensionDTO.IsInside;
            extension.IsLocatif = extensionDTO.IsLocatif;
            extension.DateDebutOffline = extensionDTO.DateDebutOffline;
            extension.DateDerniereConnexionOK = extensionDTO.DateDerniereConnexionOK;
            extension.Options = extensionDTO.Options;
            extension.Version = extensionDTO.Version;
            return extension;
        }

        public static ExtensionDTO ToDTO(this Extension extension)
        {
            // Arguments are positional, so their order must track the constructor's parameter
            // list. The second argument is always null, and the last is always
            // EnumErreurLicenceLocatives.Reussie regardless of the extension's rental state.
            return new ExtensionDTO(extension.Id, null, extension.CleProduit, extension.CleLicence, extension.Commentaire, extension.Nom, extension.NomServeur, extension.NomProjet, extension.ProLicenseId, extension.IsInside, extension.CleEditeurInside, extension.NomEditeurInside, extension.IsLocatif, extension.DateFinLocation, extension.DateDerniereConnexionOK, extension.DateDebutOffline, extension.Version, extension.Options, EnumErreurLicenceLocatives.Reussie);
        }
    }
}
