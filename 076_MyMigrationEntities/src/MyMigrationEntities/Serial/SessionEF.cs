/*
 * Maps a row of the Session table, recording which user opened a session on which computer and
 * under which session name. IsTSE is a plain flag column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [System.ComponentModel.DataAnnotations.Schema.Table("Session")]
    public sealed class SessionEF
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// A non-nullable int, so every session must point at a user, unlike the optional user link
        /// on LicenceEF.
        /// </summary>
        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("UserId")]
        public int IdUser { get; set; }

        [ForeignKey("IdUser")]
        public UserEF User { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("ComputerName")]
        public string Machine { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("SessionName")]
        public string Session { get; set; }

        /// <summary>
        /// Not nullable, so a new session defaults to false unless it is set.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("IsTSE")]
        public bool IsTSE { get; set; }
    }
}
