/*
 * Fetches the commercial-licence extensions for a project from the authentication service and
 * applies them to extension view models, marking each one active or inactive.
 * TraiteElementsSousLicenceCommerciale is the batch entry point. It skips the service call when no
 * element carries an ItemExtensionVM, forces a fresh fetch through GetExtensions, then runs
 * AffecterExtensionValide on each item. Fetch results sit behind a static delegate built by
 * MemoiseurHelper.Memoiser, keyed by server configuration and project name and shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyKernel.RUI.Helper
{
    public static class LicenceCommercialeRUIHelper
    {
        /// <summary>
        /// Replaced as a whole by GetExtensions when a refresh is asked for, so anything the
        /// previous delegate kept is dropped with it.
        /// </summary>
        private static System.Func<(ConfigurationServeur config, string nomProjet), RetourAvecErreur<List<ExtensionDTO>>> GetExtensionsMemoiser = CreerGetExtensionsMemoiser();

        private static System.Func<(ConfigurationServeur config, string nomProjet), RetourAvecErreur<List<ExtensionDTO>>> CreerGetExtensionsMemoiser()
        {
            return MemoiseurHelper.Memoiser<(ConfigurationServeur config, string nomProjet), RetourAvecErreur<List<ExtensionDTO>>>(t =>
            {
                // The client is disposed after each fetch. If Initialiser fails, GetExtensions is
                // not called, and the result is a failure with a null list that carries the
                // service's message and detail.
                using var service = new ServiceAuthentificationClient(t.config, EditeurRUI.Produit);
                var retour = service.Initialiser(true);
                if (retour.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur<List<ExtensionDTO>>(null, false, retour.Message, retour.Detail);
                }

                return service.GetExtensions(t.nomProjet);
            });
        }

        /// <summary>
        /// There are three outcomes. If HasExtensionValide returns an extension and the check
        /// succeeded, the item becomes active. If it returns an extension but the check failed, the
        /// item becomes inactive and records whether the rental expired. If it returns none, the
        /// item becomes inactive and its inside-editor properties are cleared. In the first two
        /// cases the state and error come from the extension, and the soon-to-expire rule is
        /// re-checked.
        /// </summary>
        public static RetourAvecErreur AffecterExtensionValide(this ItemExtensionVM item,
            IEnumerable<ExtensionDTO> extensions)
        {
            var retourExtensionValide = item.HasExtensionValide(extensions);
            var extensionValide = retourExtensionValide.Retour;
            if (extensionValide != null)
            {
                item.UpdateInsideProperties(extensionValide.IsInside, extensionValide.CleEditeurInside,
                    extensionValide.NomEditeurInside);
                if (retourExtensionValide.IsOperationReussie)
                {
                    item.IsLicenceInactive = false;
                    item.EtatLicence = extensionValide.EtatLicence;
                    item.ErreurLicence = extensionValide.ErreurLicence;
                    item.RegleModeleBientotExpire?.Verifier();
                    return RetourAvecErreur.OperationReussie;
                }

                item.IsLicenceInactive = true;
                item.IsLicenceLocativeExpired = extensionValide.IsLocationExpired;
                item.EtatLicence = extensionValide.EtatLicence;
                item.ErreurLicence = extensionValide.ErreurLicence;
                item.RegleModeleBientotExpire?.Verifier();
                return retourExtensionValide.ToRetourAvecErreur();
            }

            item.IsLicenceInactive = true;
            item.UpdateInsideProperties(false, string.Empty, string.Empty);
            return retourExtensionValide.ToRetourAvecErreur();
        }

        public static RetourAvecErreur AffecterExtensionValide(this InfoExtension info,
            IEnumerable<ExtensionDTO> extensions, Func<string> getNom)
        {
            // Wraps the info in a new view model so the same rules apply; the wrapper itself is
            // not returned to the caller.
            var item = new ItemExtensionVM(info, getNom);
            return item.AffecterExtensionValide(extensions);
        }

        public static RetourAvecErreur<List<ExtensionDTO>> GetExtensions(ConfigurationServeur config, string nomProjet,
            bool isViderMemoize = false)
        {
            // Rebuilding the delegate before calling it makes this call fetch anew, and later
            // calls reuse that result until the next reset.
            if (isViderMemoize)
            {
                GetExtensionsMemoiser = CreerGetExtensionsMemoiser();
            }

            return GetExtensionsMemoiser((config, nomProjet));
        }

        public static RetourAvecErreurEtWarning TraiteElementsSousLicenceCommerciale(ConfigurationServeur config,
            IReadOnlyList<IItemExtensionVM> elements, string nomProjet)
        {
            if (!elements.Any(e => e.ItemExtensionVM != null))
            {
                return RetourAvecErreurEtWarning.OperationReussie;
            }

            // Passes true so a batch never works on extensions kept from an earlier call.
            var retour = GetExtensions(config, nomProjet, true);
            if (!retour.IsOperationReussie)
            {
                // When the fetch fails, every item that has a view model is marked inactive and
                // the service error is passed back.
                elements.Where(e => e.ItemExtensionVM != null).ForEach(e => { e.ItemExtensionVM.IsLicenceInactive = true; });
                return new RetourAvecErreurEtWarning(retour);
            }

            foreach (var element in elements)
            {
                if (element.ItemExtensionVM == null)
                {
                    continue;
                }

                // The per-item result is not collected, so the batch reports success even when
                // some items end up inactive.
                element.ItemExtensionVM.AffecterExtensionValide(retour.Retour);
            }

            return RetourAvecErreurEtWarning.OperationReussie;
        }
    }
}
