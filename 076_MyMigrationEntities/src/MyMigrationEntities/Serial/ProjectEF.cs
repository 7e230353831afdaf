/*
 * Maps a row of the Project table: a required name and path, an optional link to an account
 * through AccountId, and optional embedded client credentials. The database generates Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [System.ComponentModel.DataAnnotations.Schema.Table("Project")]
    public sealed class ProjectEF
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Name")]
        public string Name { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Path")]
        public string Path { get; set; }

        /// <summary>
        /// Nullable, so a project need not belong to an account, and Compte then stays null.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("AccountId")]
        public int? IdCompte { get; set; }

        [ForeignKey("IdCompte")]
        public CompteEF Compte { get; set; }

        /// <summary>
        /// The embedded client columns carry no Required attribute, so either may be null.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("EmbeddedClientId")]
        public string EmbeddedClientId { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("EmbeddedClientSecret")]
        public string EmbeddedClientSecret { get; set; }
    }
}
