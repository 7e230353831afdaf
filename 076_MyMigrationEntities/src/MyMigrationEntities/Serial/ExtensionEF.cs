/*
 * Maps the "Connector" table: product and licence keys, a comment, a name, a server name, an
 * optional pro licence id, the owning project and inside editor details.
 */
using MyMigrationEntities.Divers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [Table("Connector")]
    public sealed class ExtensionEF
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required, Column("ProductKey")]
        public string CleProduit { get; set; }

        [Required, Column("LicenceKey")]
        public string CleLicence { get; set; }

        [Column("Comment")]
        public string Commentaire { get; set; }

        [Column("Name")]
        public string Nom { get; set; }

        [Column("ServerName")]
        public string NomServeur { get; set; }

        [Column("ProLicenseId")]
        public string ProLicenseId { get; set; }

        /// <summary>
        /// ForeignKey names "ProjectId", but no property in this class carries that name. The key
        /// column is therefore known only to the model.
        /// </summary>
        [Required, ForeignKey("ProjectId")]
        public ProjectEF Project { get; set; }

        [Required, Column("IsInside")]
        public bool IsInside { get; set; }

        [Column("InsideEditorKey")]
        public string CleEditeurInside { get; set; }

        [Column("InsideEditorName")]
        public string NomEditeurInside { get; set; }

        /// <summary>
        /// This value is computed, not stored: a null or empty ProLicenseId gives false, and "x"
        /// gives true.
        /// </summary>
        public bool IsActif => !string.IsNullOrEmpty(ProLicenseId);
    }
}
