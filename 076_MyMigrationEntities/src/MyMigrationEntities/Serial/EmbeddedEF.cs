/*
 * Maps the "Embedded" table: each row belongs to one account through the required IdCompte. It may
 * also point to a group and a licence through nullable keys.
 */
using MyMigrationEntities.Divers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [Table("Embedded")]
    public sealed class EmbeddedEF
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column("AccountId"), Required]
        public int IdCompte { get; set; }

        [ForeignKey("IdCompte")]
        public CompteEF Compte { get; set; }

        /// <summary>
        /// A null value means the row has no group; the same holds for IdLicence.
        /// </summary>
        [Column("GroupId")]
        public int? IdGroup { get; set; }

        [ForeignKey("IdGroup")]
        public GroupEF Group { get; set; }

        [Column("LicenseId")]
        public int? IdLicence { get; set; }

        [ForeignKey("IdLicence")]
        public LicenceEF Licence { get; set; }
    }
}
