/*
 * Builds the rows of user rights lazily: nothing runs until the caller iterates, and then each
 * right on the element is resolved to a user or group and yields one UtilisateurDroitVM carrying
 * that right, the edit access flag and the inheritance value.
 */
using MyException.FW;
using GalroVik.FW.Class;
using GalroVik.RUI.VueModele.Action;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Helper;
using MyKernel.BI.Securite.MyEnum;
using MyKernel.RPC.Class;
using MyKernel.RPC.Class.Identifier.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Permet de gérer les autorisations
    /// </summary>
    public sealed partial class PartageItemDC : ProprieteVueModeleDCBase
    {
        /// <summary>
        /// Méthode appelée lors du chargement de la vue
        /// </summary>
        /// <returns>retourne l'Observable Collection</returns>
        public IEnumerable<UtilisateurDroitVM>? LoadItemsSource()
        {
            foreach (var item in accesVM.Droit.DroitUtilisateursBase)
            {
                // IsGroupe picks which lookup reads SidOuIdUtilisateurBase.
                UtilisateurBase? utilisateurBase = item.IsGroupe ? projet.GestionUtilisateurs.GetGroupeByIdentifiant(item.SidOuIdUtilisateurBase) : projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(item.SidOuIdUtilisateurBase);
                // Rights matching no known user or group are skipped, so there can be fewer rows
                // than rights.
                if (utilisateurBase != null)
                {
                    yield return new UtilisateurDroitVM(this, utilisateurBase, item.Droit, HasAccesModification, item.Heritage);
                }
            }
        }
    }
}
