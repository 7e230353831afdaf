/*
 * Maps a UserProject row that links a user to a project using two required text columns, with no
 * foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.UserProject
{
    [System.ComponentModel.DataAnnotations.Schema.Table("UserProject")]
    public sealed class UserProject
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// A string here, whereas the user ids in the Serial entities are int.
        /// </summary>
        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("UserId")]
        public string IdUser { get; set; }

        /// <summary>
        /// Holds the project as text under the Project column rather than as a key to ProjectEF.
        /// </summary>
        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Project")]
        public string Projet { get; set; }
    }
}
