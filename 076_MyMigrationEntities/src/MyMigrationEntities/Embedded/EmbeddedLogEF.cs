/*
 * Maps one row of the "Log" table through data annotations. Each row records a dated event for an
 * account: its id and name, a client id, optional project and dashboard details, a login,
 * attributes, public and success flags, and an optional error message.
 */
using MyMigrationEntities.Divers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Embedded
{
    [Table("Log")]
    public sealed class EmbeddedLogEF
    {
        /// <summary>
        /// The database assigns Id on insert, so a new instance holds zero until it is saved.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required, Column("Date")]
        public DateTime Date { get; set; }

        [Required, Column("AccountId")]
        public int AccountId { get; set; }

        [Required, Column("AccountName")]
        public string AccountName { get; set; }

        [Required, Column("ClientId")]
        public string ClientId { get; set; }

        [Column("ProjectName")]
        public string ProjectName { get; set; }

        [Column("DashBoardGuid")]
        public string DashBoardGuid { get; set; }

        [Column("DashBoardName")]
        public string DashBoardName { get; set; }

        [Column("Login")]
        public string Login { get; set; }

        [Column("Attributes")]
        public string Attributes { get; set; }

        [Required, Column("Public")]
        public bool Public { get; set; }

        [Required, Column("Success")]
        public bool Success { get; set; }

        /// <summary>
        /// This is optional text. Nothing here requires it to be set when Success is false.
        /// </summary>
        [Column("ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
