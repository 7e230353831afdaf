/*
 * Immutable, data-contract-serialized record of who performed an audited action, either a single
 * user or a group. Its constructors map field logs, distribution logs, users or groups onto one
 * shape, and the properties derive group and display names from it.
 */
using MyKernel.BI.Securite.Classe;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

[DataContract(Name = "LogUser", Namespace = "TelbeZa.DataContract")]
public sealed partial record AuditUtilisateur
{
    [DataMember(Name = "Identifiant")]
    public readonly string Identifiant;

    [DataMember(Name = "IsGroupe")]
    public readonly bool IsGroupe;

    /// <summary>
    /// For a group, the group constructor stores the group's name in Login, so Login is returned
    /// only when IsGroupe is set.
    /// </summary>
    public string NomGroupe
    {
        get
        {
            return IsGroupe ? Login : string.Empty;
        }
    }

    [DataMember(Name = "Login")]
    public readonly string Login;

    // Database : LogUserSurname
    [DataMember(Name = "LogUserSurname")]
    public readonly string Prenom;

    // Database : LogUserName
    [DataMember(Name = "LogUserName")]
    public readonly string Nom;

    public AuditUtilisateur(string login, string prenom, string nom, string identifiant, bool isGroupe)
    {
        Login = login;
        Prenom = prenom;
        Nom = nom;
        IsGroupe = isGroupe;
        Identifiant = identifiant;
    }

    /// <summary>
    /// Log DTOs supply no identifier, so Identifiant is empty and the entry is never a group.
    /// </summary>
    public AuditUtilisateur(DetailedFieldLogsDTO log) : this(log.Login, log.FirstName, log.LastName, string.Empty, false)
    {
    }

    public AuditUtilisateur(DetailedDistributionLogsDTO log) : this(log.Login, log.FirstName, log.LastName, string.Empty, false)
    {
    }

    public AuditUtilisateur(Utilisateur utilisateur) : this(utilisateur.Login, utilisateur.Prenom, utilisateur.NomUtilisateur, utilisateur.Identifiant, false)
    {
    }

    /// <summary>
    /// Names stay empty, so NomPourAffichage falls back to Login, which holds the group name.
    /// </summary>
    public AuditUtilisateur(UtilisateurGroupe groupe) : this(groupe.Nom, string.Empty, string.Empty, groupe.Identifiant, true)
    {
    }

    public string NomPourAffichage
    {
        get
        {
            // Prenom "Anne" and Nom "Roy" give "Anne Roy". Either one alone is returned as is.
            // Both empty gives Login.
            if (!string.IsNullOrEmpty(Nom) || !string.IsNullOrEmpty(Prenom))
            {
                if (!string.IsNullOrEmpty(Nom))
                {
                    return string.IsNullOrEmpty(Prenom) ? Nom : Prenom + " " + Nom;
                }
                else
                {
                    return Prenom;
                }
            }
            else
            {
                return Login;
            }
        }
    }
}
