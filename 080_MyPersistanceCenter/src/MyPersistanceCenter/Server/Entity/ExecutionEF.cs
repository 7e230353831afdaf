using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.Interface.Classes.Protocol;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity;

/// <summary>
/// One run inside a distribution that holds uploaded files. DistributionId here is the integer key
/// of DistributionEF, not its string DistributionId.
/// </summary>
[Table("Execution")]
public sealed class ExecutionEF
{

    // identifiant technique de l'exécution (clé primaire auto-incrémentée)
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    // identifiant technique de la distribution
    [Required]
    [Column("DistributionId")]
    public int DistributionId { get; set; }

    /// Propriété de navigation de la distribution de l'exécution
    [ForeignKey("DistributionId")]
    public DistributionEF Distribution { get; set; }

    // date et heure de l'exécution
    [Required]
    [Column("DateExecution")]
    public DateTime DateExecution { get; set; }


    /// identifiant 'utilisateur' fourni par le client (GUID)
    [Required]
    [Column("ExecutionGuid")]
    public Guid ExecutionGuid { get; set; }

    /// indique si le contenu du fichier est confidentiel (false) 
    [Required]
    [Column("IsPublic")]
    public bool IsPublic { get; set; }

    /// login de l'utilisateur qui a créé l'exécution 
    [Required]
    [Column("Owner")]
    public string CreateurId { get; set; }

    /// fichier associé à l'execution en relation
    public List<FileEF> Files { get; set; }
}
