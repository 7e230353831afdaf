using MyPersistanceCenter.Interface.Classes.DTO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity;

/// <summary>
/// A user's favourite. ElementId holds the business identifier of an execution or distribution as a
/// string, so no foreign key constrains it, and a favourite can outlive the element it names.
/// </summary>
[Table("FavorisCenter")]
public sealed class FavorisCenterEF
{
   
    /// Id i nterne de la table FavorisCenter en Base de données
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// Id technique de l'utilisateur en relation avec le FavorisCenter
    [ForeignKey("UserId")]
    public UserCenterEF User { get; set; }

    /// Id métier de l'élément favoris (Execution ou Distribution) en relation avec le FavorisCenter
    [Required]
    [Column("ElementId")]
    public required string ElementId { get; set; }

    /// date de création de l'élément favoris
    [Required]
    [Column("CreateDate")]
    public DateTime CreateDate { get; set; }
}
