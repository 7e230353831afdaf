using MyPersistanceCenter.Interface.Classes.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity;

/// <summary>
/// Groups executions. Id is the database key, while DistributionId is the identifier exposed to
/// users, so lookups by client identifier must use DistributionId rather than Id.
/// </summary>
[Table("Distribution")]
public sealed class DistributionEF
{
    /// identifiant technique de la distribution (clé primaire auto-incrémentée)
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// identifiant utilisateur de la distribution (GUID)
    [Required]
    [Column("DistributionId")]
    public string DistributionId { get; set; }

    /// nom de la distribution
    [Required]
    [Column("Name")]
    public string Name { get; set; }

    /// description de la distribution
    [Column("Description")]
    public string? Description { get; set; }

    /// exécutions de la distribution
    public List<ExecutionEF> Executions { get; set; }
}
