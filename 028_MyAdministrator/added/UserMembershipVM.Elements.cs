using System.Collections.ObjectModel;
using System.Linq;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The membership lists' commands: the available elements are searched and moved to the assigned ones and back;
    /// the administrators' group is moved only by an administrator.
    /// </summary>
    partial class UserMembershipVM
    {
        bool IsGroupe() => UtilisateurBase is UtilisateurGroupe;

        /// <summary>The assigned elements whose name matches the assigned search.</summary>
        bool FilterPredicate(object element) => string.IsNullOrEmpty(RechercheElementAffecte) || ((IUtilisateurBaseVM)element).IsMatchRecherche(RechercheElementAffecte);

        bool IsDeplacable(IUtilisateurBaseVM element) => element != null && (isUtilisateurAdmin || element is not UtilisateurGroupeVM { IsGroupeAdmin: true });

        bool CanRechercherElement() => !string.IsNullOrEmpty(RechercheElementDisponible);

        void RechercherElement() => ListElementsFiltred = new ObservableCollection<IUtilisateurBaseVM>(listElements.Where(e => e.IsMatchRecherche(RechercheElementDisponible)));

        bool CanAjouterElement() => IsDeplacable(SelectedElementFiltred) && !ElementsFiltresAffectes.Contains(SelectedElementFiltred);

        void AjouterElement()
        {
            var element = SelectedElementFiltred;
            listElements.Remove(element);
            ListElementsFiltred?.Remove(element);
            ElementsFiltresAffectes.Add(element);
            ElementsFiltresAffectes.Sort();
        }

        bool CanSupprimerElement(IUtilisateurBaseVM element) => IsDeplacable(element) && ElementsFiltresAffectes.Contains(element);

        void SupprimerElement(IUtilisateurBaseVM element)
        {
            ElementsFiltresAffectes.Remove(element);
            listElements.Add(element);
            listElements.Sort();
        }

        bool CanSupprimerTousElements() => ElementsFiltresAffectes.Any(IsDeplacable);

        void SupprimerTousElements()
        {
            foreach (var element in ElementsFiltresAffectes.Where(IsDeplacable).ToList())
            {
                SupprimerElement(element);
            }
        }

        bool CanImporterUtilisateursActiveDirectory() => IsGroupeActiveDirectory && !IsImportEnCours;
    }
}
