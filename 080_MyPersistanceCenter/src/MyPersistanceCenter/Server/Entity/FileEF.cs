using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.Server.Entity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity;

/// <summary>
/// One uploaded file belonging to a single execution through ExecutionId. FileGuid is stored as a
/// string, unlike ExecutionGuid, which is a Guid column.
/// </summary>
[Table("File")]
public sealed class FileEF
{

    // identifiant technique du fichier (clé primaire auto-incrémentée)
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    // identifiant technique de l'exécution
    [Required]
    [Column("ExecutionId")]
    public int ExecutionId { get; set; }

    /// Propriété de navigation de l'exécution du fichier
    [ForeignKey("ExecutionId")]
    public ExecutionEF Execution { get; set; }

    // identifiant 'utilisateur' fourni par le client (GUID)
    [Required]
    [Column("FileGuid")]
    public string FileGuid { get; set; }

    // nom du fichier
    [Required]
    [Column("FileName")]
    public string FileName { get; set; }

    /// chemins d'upload du centre de traitement courant
    [Required]
    [Column("PathCenter")]
    public string PathCenter { get; set; }

    /// Version du modèle de données (MyDataEsForm)
    [Column("Version")]
    public string? Version { get; set; }

    /// description fonctionnelle du fichier
    [Column("Description")]
    public string? Description { get; set; }

    /// destinataires associés au fichier en relation
    public List<RecipientFileEF> RecipientFiles { get; set; }
}
