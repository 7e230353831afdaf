using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// <inheritdoc cref="UtilisateurBaseVM{T}" />
    /// </summary>
    /// <param name="item">L'item VM</param>
	public class UtilisateurVM(Utilisateur item) : UtilisateurBaseVM<Utilisateur>(item), IComparable
	{
        /// <summary>
        /// Le prénom et le nom modulé selon les préférences de chaque plateforme
        /// </summary>
        public string PrenomNom => ObjetBinded.GetNomAffichedModulable(false, true);

        /// <summary>
        /// L'email de l'utilisateur
        /// </summary>
        public string Email => !string.IsNullOrEmpty(ObjetBinded.Email) ? ObjetBinded.Email : Traduction.rs_AucunEmailRenseigned;

        /// <summary>
        /// <inheritdoc cref="IComparable.CompareTo" />
        /// </summary>
        public int CompareTo(object obj)
        {
            // Equal names compare as 0 before the admin check, so the admin only sorts first
            // against users with a different name.
            UtilisateurVM utilisateurA = this;
            UtilisateurVM utilisateurB = (UtilisateurVM)obj;

            if (utilisateurA.Nom == utilisateurB.Nom)
                return 0;

            // An admin user sorts before everyone; if both are admins, the first one is placed
            // before the other.
            if (utilisateurA.ObjetBinded.IsUtilisateurAdmin)
                return -1;

            if (utilisateurB.ObjetBinded.IsUtilisateurAdmin)
                return 1;

            // Remaining users sort by name ignoring case, so "alice" comes before "Bob".
            return string.Compare(utilisateurA.Nom, utilisateurB.Nom, StringComparison.OrdinalIgnoreCase);
        }
	}
}
