/*
 * Maps one key/value pair of the Parameter table, identified by a database-generated Id, with both
 * columns required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [System.ComponentModel.DataAnnotations.Schema.Table("Parameter")]
    public sealed class ParametreBaseLicenceEF
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The property and the column share the name Key, and Key is also the attribute type that
        /// marks Id.
        /// </summary>
        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Key")]
        public string Key { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("Value")]
        public string Value { get; set; }
    }
}
