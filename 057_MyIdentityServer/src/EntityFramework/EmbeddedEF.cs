/*
 * Entity for the Embedded table. Each row must belong to one account through AccountId, and it can
 * point to a group and to a licence through nullable keys; either of these can be null when no
 * group or licence is attached.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace MyIdentity.Server.EntityFramework
{
    [Table($"Embedded")]
    public sealed class EmbeddedEF
    {
        #region Columns
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Column($"AccountId")]
        [Required]
        public int IdCompte { get; set; }
        
        [ForeignKey(nameof(IdCompte))]
        public CompteEF Compte { get; set; }

        [Column($"GroupId")]
        public int? IdGroup { get; set; }
        [ForeignKey(nameof(IdGroup))]
        public GroupEF Group { get; set; }

        [Column($"LicenseId")]
        public int? IdLicence { get; set; }
        [ForeignKey(nameof(IdLicence))]
        public LicenceEF Licence { get; set; }
        #endregion
    }
}
