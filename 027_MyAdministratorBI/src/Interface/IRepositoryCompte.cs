namespace MyAdministrator.BI.Interface;

using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using MyIdentityProvider.Abstraction.Classe;
/// <summary>Interface de référentiel des comptes</summary>
/// <typeparam name="T">type d'Utilisateur</typeparam>
public interface IRepositoryCompte<out T> where T : IUtilisateurLicence
{
    /// <summary>Methode pour obtenir un utilisateur</summary>
    /// <param name="utilisateur">info de l'utilisateur</param>
    /// <returns>Utilisateur</returns>
    T GetUtilisateur(InfoUtilisateurIdentityProvider utilisateur);

    /// <summary>Methode pour ajouter l'utilisateur</summary>
    /// <param name="utilisateurSysteme">utilisateurSysteme</param>
   void AjouterUtilisateur(UtilisateurSysteme utilisateurSysteme);
}
