/*
 * Key/value row of a Parameter table, matching ParametreBaseLicenceEF field for field but living
 * in the UserProject namespace.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.UserProject
{
    [System.ComponentModel.DataAnnotations.Schema.Table("Parameter")]
    public sealed class ParametreBaseUser
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Key")]
        public string Key { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Value")]
        public string Value { get; set; }
    }
}
