using MyPersistanceCenter.Interface.Classes.DTO;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity;

/// <summary>
/// Links one file to one recipient, whose downloads are listed in Downloads. The UserId column
/// holds the recipient login, while the Login column holds the display name.
/// </summary>
[Table("RecipientFile")]
public sealed class RecipientFileEF
{
    /// Id i nterne de la table RecipientFile en Base de données
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    /// Id du fichier en relation avec la destinataire
    [Required]
    [Column("FileId")]
    public int FileId { get; set; }
    /// Propriété de navigation du fichier en relation avec le destinataire
    [ForeignKey("FileId")]
    public FileEF File { get; set; }

    /// login du destinataire à une exécition
    [Required]
    [Column("UserId")]
    public string UserId { get; set; }

    /// Nom prénom du destinataire à une exécition
    [Required]
    [Column("Login")]
    public string Login { get; set; }

    /// indique si le destinataire n'a jamais consulté l'exécution
    [Required]
    [Column("IsNew")]
    public bool IsNew { get; set; }

    /// <summary>
    /// Download history of this recipient for this file; it stays empty until the downloads are
    /// loaded along with the recipient.
    /// </summary>
    public List<DownloadEF> Downloads { get; set; }
}
