using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace MyIdentity.Server.EntityFramework;

/// <summary>
/// Login session of one user on a named computer and session.
/// </summary>
[Table("Session")]
public sealed class SessionEF
{
    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [Column ("UserId")]
    public int IdUser { get; set; }

    [ForeignKey ("IdUser")]
    public UserEF? User { get; set; } = null;

    [Required]
    [Column ("ComputerName")]
    public string Machine { get; set; } = null!;

    [Required]
    [Column ("SessionName")]
    public string Session { get; set; } = null!;

    /// <summary>
    /// Defaults to false when not set.
    /// </summary>
    [Column ("IsTSE")]
    public bool IsTSE { get; set; } = false;

    // Members that the licence store's helpers read and write (SerialContext's unique indexes, the
    // session check of SQLiteLicenceHelper.ValidateLicenceAsync, RegisterLicenceAsync); the flags
    // are stored as MyCryptoHelper's cipher text of bool.TrueString or bool.FalseString.
    public string? SessionId { get; set; }

    public string? KeyValue { get; set; }

    public string? EtatSession { get; set; }

    public string? NomProjet { get; set; }

    public string? NoUpdate { get; set; }

    public string? NoUpdateProject { get; set; }

    public string? CorrectNomProjet { get; set; }

    public DateTime? DateEtat { get; set; }

    public DateTime? DateVerrouillage { get; set; }
}
