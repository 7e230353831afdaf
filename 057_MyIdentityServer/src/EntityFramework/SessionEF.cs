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
}
