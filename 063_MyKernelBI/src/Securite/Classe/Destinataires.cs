using System.Collections.Generic;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Membres des utilisateurs que la diffusion (069 DiffusionLocal) lit.
    /// </summary>
    public sealed partial class Utilisateur
    {
        /// <summary>Le nom de l'utilisateur (celui de GetNom).</summary>
        public string Nom => GetNom();

        /// <summary>Prénom et nom (celui de GetNomComplet).</summary>
        public string NomComplet => GetNomComplet();
    }

    public static class UtilisateurBaseDestinataireHelper
    {
        /// <summary>
        /// Un groupe donne ses utilisateurs, un utilisateur se donne lui-même.
        /// </summary>
        public static IEnumerable<UtilisateurBase> ExploserUtilisateurs(this UtilisateurBase utilisateur)
        {
            if (utilisateur is UtilisateurGroupe groupe)
            {
                return groupe.Utilisateurs ?? new List<Utilisateur>();
            }

            return new[] { utilisateur };
        }
    }
}

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le cas d'héritage d'où part un identifiant de groupe destinataire (069 IdDestinataireGroup) ; les appelants
    /// ne nomment que Anciens, le niveau 0 de Heritage().
    /// </summary>
    public enum EnumTypeHeritage
    {
        Anciens = 0
    }

    public sealed partial class Heritage
    {
        public Heritage(EnumTypeHeritage type) : this((int)type)
        {
        }
    }
}
