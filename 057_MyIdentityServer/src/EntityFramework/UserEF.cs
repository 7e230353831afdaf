/*
 * Maps a row of the User table: an account-bound login with names, email, an encrypted password,
 * AD and locking flags, and its licences, sessions and group-membership rows. Group membership is
 * stored as UserGroupEF rows, and GroupsEF presents the groups behind them through a
 * NavigationCollection built over that same list. UserHelper.Validate checks the fields a save
 * needs and returns the entity with a success flag and, on failure, a message headed by the label
 * GetInformationGenerale builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using MyTranslation.FW;

namespace MyIdentity.Server.EntityFramework;

[Table("User")]
public sealed class UserEF
{
    /// <summary>
    /// UserGroups is already filled by its initializer when this body runs, so GroupsEF wraps that
    /// same list; Licences and Sessions are get-only and get their only assignment here.
    /// </summary>
    public UserEF()
    {
        GroupsEF =
            new NavigationCollection<GroupEF, UserEF, UserGroupEF>(this, UserGroups);
        Licences = new List<LicenceEF>();
        Sessions = new List<SessionEF>();
    }

    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [Column ("AccountId")]
    public int IdCompte { get; set; }

    [ForeignKey ("IdCompte")]
    public CompteEF? Compte { get; set; } = null;

    [Column ("Login")]
    [Required]
    public string Login { get; set; } = null!;

    [Column ("LastName")]
    public string? LastName { get; set; } = null;

    [Column ("FirstName")]
    public string? FirstName { get; set; }

    [Column ("Email")]
    public string? Email { get; set; }

    [Column ("Password")]
    public string? MotDePasseCrypted { get; set; }
    
    [Column ("IsProjectCreator")]
    [Required]
    public bool IsProjectCreator { get; set; }
    
    [Column ("IsAD")]
    [Required]
    public bool IsAD { get; set; }
    
    [Column ("SID")]
    public string? Sid { get; set; }

    [Column ("IsActive")]
    [Required]
    public bool IsActive { get; set; }
    
    [Column ("isLocked")]
    [Required]
    public bool IsLocked { get; set; } = false;
    
    [Column("EndEvaluationDate")]
    public DateTime? EndEvaluationDate { get; set; }

    public List<LicenceEF> Licences { get; }
    public List<SessionEF> Sessions { get; }

    public ICollection<UserGroupEF> UserGroups { get; } = new List<UserGroupEF>();

    /// <summary>
    /// Not mapped by EF; it reads and writes through the UserGroups rows.
    /// </summary>
    [NotMapped]
    public ICollection<GroupEF> GroupsEF { get; }
}

public static class UserHelper
{
    /// <summary>
    /// A line is added for each missing account, login or password, but only a missing account or
    /// login makes the result fail; a user with IdCompte 3, a login and no password passes, and the
    /// collected text is dropped.
    /// </summary>
    internal static RetourAvecErreur<UserEF> Validate (this UserEF item)
    {
        StringBuilder erreur = new ();
        erreur.AppendLine ($"{item.GetInformationGenerale()} - {Traduction.vb_ValidationUtilisateur}");
        if (item.IdCompte == 0)
        {
            erreur.AppendLine ($"   {Traduction.rs_AucunCompteSelectionne}");
        }

        if (string.IsNullOrEmpty (item.Login))
        {
            erreur.AppendLine ($"   {Traduction.rs_LeLoginNePeutPasEtreVide}");
        }

        if (string.IsNullOrEmpty (item.MotDePasseCrypted))
        {
            erreur.AppendLine ($"   {Traduction.rs_LeMotDePasseNePeutPasEtreVide}");
        }

        if (item.IdCompte == 0 || string.IsNullOrEmpty (item.Login))
        {
            return new RetourAvecErreur<UserEF> (item, false, erreur.ToString());
        }

        return new RetourAvecErreur<UserEF> (item, true);
    }

    /// <summary>
    /// Joins whichever parts exist: the name only when both first and last names are set, then the
    /// login in brackets, then the SID, giving "First Last (login) - SID=S-1", or just "(login)"
    /// when only the login is set.
    /// </summary>
    private static string GetInformationGenerale (this UserEF item)
    {
        string information = string.Empty;
        if (!string.IsNullOrEmpty (item.FirstName) && !string.IsNullOrEmpty (item.LastName))
        {
            information = $"{item.FirstName} {item.LastName}";
        }

        if (!string.IsNullOrEmpty (item.Login))
        {
            if (!string.IsNullOrEmpty (information))
            {
                information += $" ";
            }

            information += $"({item.Login})";
        }
        
        if (!string.IsNullOrEmpty (item.Sid))
        {
            if (!string.IsNullOrEmpty (information))
            {
                information += $" - ";
            }

            information += $"SID={item.Sid}";
        }

        return information;
    }
}
