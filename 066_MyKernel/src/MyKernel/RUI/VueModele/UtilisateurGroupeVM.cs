using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using System;
using System.Linq;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// <inheritdoc cref="UtilisateurBaseVM{T}" />
    /// </summary>
    /// <param name="item">L'item VM</param>
	public class UtilisateurGroupeVM(UtilisateurGroupe item) : UtilisateurBaseVM<UtilisateurGroupe>(item), IComparable
	{
        /// <summary>
        /// Le nom en cache de la propriété <see cref="NombreUtilisateursFormatted"/>
        /// </summary>
        private static readonly string _NombreUtilisateursFormattedName = MyCore.FW.Helper.ReflexionHelper<UtilisateurGroupeVM>.GetNomMembreAvecAjout<string>(e => e.NombreUtilisateursFormatted);

        /// <summary>
        /// Indique si le <see cref="UtilisateurGroupe"/> est le groupe admin
        /// </summary>
        public bool IsGroupeAdmin => ObjetBinded.IsGroupeAdmin;

        /// <summary>
        /// Le nombre d'utilisateur sous formaté "Voir X utilisateur(s)"
        /// </summary>
        public string NombreUtilisateursFormatted => $"{MyTranslation.FW.Traduction.rs_VoirUtilisateurs}{(IsFromActiveDirectory && !ObjetBinded.Utilisateurs.Any() ? string.Empty : $" ({ObjetBinded.Utilisateurs.Count})")}";

        /// <summary>
        /// <inheritdoc cref="IComparable.CompareTo" />
        /// </summary>
        public int CompareTo(object obj)
        {
            // Equal names compare as 0 before the base group check, so the base group only sorts
            // first against groups with a different name.
            UtilisateurGroupeVM groupeA = this;
            // The cast throws if the other object is not a group view model.
            UtilisateurGroupeVM groupeB = (UtilisateurGroupeVM)obj;

            if (groupeA.Nom == groupeB.Nom)
                return 0;

            if (groupeA.IsGroupeBase)
                return -1;

            if (groupeB.IsGroupeBase)
                return 1;

            // Remaining groups sort by name ignoring case, so "alpha" comes before "Beta".
            return string.Compare(groupeA.Nom, groupeB.Nom, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Méthode pour actualiser l'affichage du nombre d'utilisateurs
        /// </summary>
        public void MettreAJourNombreUtilisateurs()
        {
            // Miseà jour de la propriété formatée
            OnPropertyChanged(_NombreUtilisateursFormattedName);
        }
    }
}
