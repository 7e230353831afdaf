using GalroVik.BI.Securite.Classe;
using GalroVik.BI.Securite.Helper;
using GalroVik.BI.Securite.Interface;
using GalroVik.FW;
using GalroVik.FW.Class;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.MyEnum;
using MyKernel.Commun.FOMToGalroVik.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Action;
using MyKernel.RUI.VueModele.Helper;
using System.Windows;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Représente un élément dans la vue qui est capable de gérer icelui
    /// </summary>
    public abstract partial class ElementAvecAutorisationsBaseVM : VueModeleBase, IMyGroupeVM, IDelivery
    {

        /// <summary>
        /// Enumére les objets parent de manière récurrente jusqu'à la racine
        /// </summary>
        /// <returns>Retourne l'énumérateur sur les objets parent</returns>
        public IEnumerable<ElementAvecAutorisationsBaseVM> EnumererParents()
        {
            // The element itself comes first, then each ancestor in turn up to the root; the
            // sequence is never empty.
            yield return this;
            if (_Parent != null)
            {
                // One nested iterator per level, so a very deep hierarchy costs depth times more
                // work per item yielded.
                foreach (var item in _Parent.EnumererParents())
                {
                    yield return item;
                }
            }
        }


        /// <summary>
        /// Liste des undo redo à rajouter en fin de propagation
        /// </summary>
        /// <param name="utilisateurBase">Utilisateur concerné par la modification</param>
        /// <param name="nouvelleAutorisation">Nouvelle autorisation appliquée</param>
        /// <returns>Retourne l'énumérateur permettant de se déplacer</returns>
        public IEnumerable<UndoRedoBase> ListeUndoRedoAddToFin(MyKernel.BI.Securite.Classe.UtilisateurBase utilisateurBase, EnumTypeAutorisation nouvelleAutorisation)
        {
            // Nothing is produced unless propagation is checked, so callers get an empty sequence
            // rather than null.
            if (IsPropagerCheck)
            {
                // Only children whose current authorisation is not active get an undo step, and
                // they are walked in reverse child order.
                foreach (var item in ListeEnfants.Where(a => !HelperAutorisation.GetAutorisationAssocieEstActif(a.GetAutorisation(utilisateurBase))).Reverse())
                {
                    // The old value is read at the moment each step is built, so enumerating after
                    // the children changed records the new state as the old one.
                    var undoredo = new AutorisationChangeAction(item, utilisateurBase, item.GetAutorisation(utilisateurBase), nouvelleAutorisation, _CountersOwner);
                    yield return undoredo;
                }
            }
        }
    }
}
