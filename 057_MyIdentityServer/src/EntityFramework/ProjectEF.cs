/*
 * Maps a row of the Project table: a named project with a local path, an optional owning account,
 * embedded client credentials, an edition and the managing licence's login. An explicit conversion
 * builds a new entity from a ProjectDTO.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework;

[Table("Project")]
public sealed class ProjectEF
{
    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [Column ("Name")]
    public string Name { get; set; } = null!;

    [Required]
    [Column ("Path")]
    public string LocalPath { get; set; } = null!;

    /// <summary>
    /// Null leaves the project without an owning account.
    /// </summary>
    [Column ("AccountId")]
    public int? IdCompte { get; set; } = null;

    [ForeignKey ("IdCompte")]
    public CompteEF? Compte { get; set; } = null;

    /// <summary>
    /// The DTO conversion sets neither embedded client field, so a converted project has both null.
    /// </summary>
    [Column("EmbeddedClientId")]
    public string? EmbeddedClientId { get; set; }

    [Column ("EmbeddedClientSecret")]
    public string? EmbeddedClientSecret { get; set; }

    [Column ("Edition")]
    public MyIdentity.BI.MyEnum.EnumEditionProduit Edition { get; set; }

    [Column ("IdSain")]
    public string? IdSain { get; set; }

    /// <summary>Login of the Creation licence that manages the project.</summary>
    [Column ("GerantLicence")]
    public string? GerantLicence { get; set; }

    /// <summary>A project row made from its DTO (SQLiteLicenceHelper.SaveProduitProject adds each one as new).</summary>
    public static explicit operator ProjectEF(MyIdentity.BI.DTO.ProjectDTO projet)
        => new() { Id = projet.Id, Name = projet.Nom, LocalPath = projet.Path, IdCompte = projet.IdCompte, Edition = projet.Edition, IdSain = projet.IdSain, GerantLicence = projet.GerantLicence };
}
