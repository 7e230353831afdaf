using System;
using MyKernel.BI.Securite.Classe;

namespace MyAdministrator.BI.Constante
{
    /// <summary>
    /// L'utilisateur et le groupe administrateurs du projet, que la gestion des membres laisse tels quels
    /// </summary>
    public static class C
    {
        public static readonly Administrateur UtilisateurAdmin = new(u => u is Utilisateur { IsUtilisateurAdmin: true });

        public static readonly Administrateur GroupeAdmin = new(u => u is UtilisateurGroupe { IsGroupeAdmin: true });
    }

    /// <summary>
    /// Reconnaît un administrateur du projet
    /// </summary>
    public sealed class Administrateur(Predicate<UtilisateurBase> isAdministrateur)
    {
        public bool IsEgaleA(UtilisateurBase utilisateur) => utilisateur != null && isAdministrateur(utilisateur);
    }
}
