/*
 * Entity Framework mapping of one row of the License table, linking a licence to an optional user
 * and to a category through foreign-key columns. Each property is renamed onto an English column
 * name, and the date properties record when the licence was activated and when its rental ends. It
 * also records the last successful connection and the start of offline use.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [System.ComponentModel.DataAnnotations.Schema.Table("License")]
    public sealed class LicenceEF
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a licence row can exist with no user attached.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("UserId")]
        public int? IdUser { get; set; }

        /// <summary>
        /// Ties the User navigation to the UserId column held in IdUser.
        /// </summary>
        [ForeignKey("IdUser")]
        public UserEF User { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("ActivateDate")]
        public DateTime? DateActivation { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("EndRentDate")]
        public DateTime? DateFinLocation { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("LastConnexionOK")]
        public DateTime? DateDerniereConnexionOK { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("StartOfflineDate")]
        public DateTime? DateDebutOffline { get; set; }

        /// <summary>
        /// Text identifier of the licence, separate from the numeric identity key Id.
        /// </summary>
        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("LicenseId")]
        public string IdLicence { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("CategoryId")]
        public int? IdCategory { get; set; }

        /// <summary>
        /// Loads the category row matched by the CategoryId column.
        /// </summary>
        [ForeignKey("IdCategory")]
        public CategoryEF Category { get; set; }
    }
}
