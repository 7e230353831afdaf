using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyKernel.BI.Securite.Classe;

/// <summary>
/// La session du serveur de licences (appelée par les sources de projet) : chaque lecture est celle
/// du service des utilisateurs de licence qu'elle ouvre.
/// </summary>
internal sealed partial class SimpleLicenseSession
{
    /// <summary>
    /// L'utilisateur de licence de cet identifiant.
    /// </summary>
    public RetourAvecErreur<UserLicenceDTO> GetLicenseById(int idUtilisateurLicence) => utilisateur.GetInformationUtilisateurFromLicence(idUtilisateurLicence);

    /// <summary>
    /// L'utilisateur de licence de cet identifiant (le même appel que GetLicenseById).
    /// </summary>
    public RetourAvecErreur<UserLicenceDTO> GetUserLicence(int idUtilisateurLicence) => GetLicenseById(idUtilisateurLicence);

    public RetourAvecErreur<List<UserLicenceDTO>> GetUsersLicenseByAccount(int idCompte) => utilisateur.GetUsersLicenseByAccount(idCompte);
}

/// <summary>
/// Parcours de l'arbre des utilisateurs de l'ancien format (Gray).
/// </summary>
internal static partial class UtilisateurGrayTraversal
{
    /// <summary>
    /// Chaque utilisateur de la liste puis ses descendants, chacun avant ses enfants.
    /// </summary>
    internal static IEnumerable<UtilisateurGrayBase> ParcourirTous(IEnumerable<UtilisateurGrayBase> utilisateurs)
    {
        foreach (UtilisateurGrayBase utilisateur in utilisateurs)
        {
            yield return utilisateur;
            foreach (UtilisateurGrayBase descendant in ParcourirTous(utilisateur.GetChildren()))
                yield return descendant;
        }
    }
}

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Recherche d'un utilisateur (appelée dans 063, 023 et 039).
    /// </summary>
    public static class UtilisateurHelper
    {
        /// <summary>
        /// L'utilisateur de ce login, sans tenir compte de la casse (comme GestionUtilisateurs.GetUtilisateurByLogin),
        /// qu'il vienne de l'annuaire ou non ; null s'il n'y en a pas.
        /// </summary>
        public static Utilisateur? GetByLogin(this IEnumerable<Utilisateur> utilisateurs, string login) =>
            utilisateurs.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
    }
}
