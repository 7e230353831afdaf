using MyIdentity.BI.Classe;

namespace MyIdentity.BI.Interface;

/// <summary>
/// Interface des utilisateurs et des licences DAC
/// </summary>
public interface IUtilisateurLicence
{
    /// <summary>
    /// Renvoi les infos de l'utilisateur Système
    /// </summary>
    UtilisateurSysteme GetUtilisateurSysteme();

    /// <summary>
    /// Met à jour la table des licence
    /// </summary>
    void UpdateLicences();


    #region PropriétéDeclaration

    /// <summary>
    /// Id User
    /// </summary>
    int Id { get; }

    /// <summary>
    /// Login
    /// </summary>
    string Login { get; set; }

    /// <summary>
    /// Id User
    /// </summary>
    string Sid { get; set; }

    /// <summary>
    /// Nom 
    /// </summary>
    string Nom { get; set; }

    /// <summary>
    /// Prénom
    /// </summary>
    string Prenom { get; set; }

    /// <summary>
    /// Email
    /// </summary>
    string Email { get; set; }

    /// <summary>
    /// Est il actif ?
    /// </summary>
    bool IsActif { get; set; }

    /// <summary>
    /// Vient il de l'AD ?
    /// </summary>
    bool IsAD { get; set; }

    /// <summary>
    /// Droit de créer des projets ?
    /// </summary>
    bool IsCreationProjet { get; set; }

    #endregion
}
