using MyPersistanceCenter.Interface.Classes.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity;

/// <summary>
/// One row per download of a file by one recipient; every row must point to an existing
/// RecipientFile through RecipientFileId, and DateDownload is always required.
/// </summary>
[Table("Download")]
public sealed class DownloadEF
{
    /// Id i nterne de la table Download en Base de données
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    /// Id du RecipientFile  (destinataire de l'exécution) en relation avec le Download
    [Required]
    [Column("RecipientFileId")]
    public int RecipientFileId { get; set; }
    /// Propriété de navigation du fichier en relation avec le Download
    [ForeignKey("RecipientFileId")]
    public RecipientFileEF RecipientFile { get; set; }
    /// date de téléchargement
    [Required]
    [Column("DateDownload")]
    public DateTime DateDownload { get; set; }
}
