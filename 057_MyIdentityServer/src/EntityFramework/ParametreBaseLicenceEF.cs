/*
 * Maps one row of the Parameter table as a required string key and its required string value, with
 * a database-generated id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework;

[Table("Parameter")]
public sealed class ParametreBaseLicenceEF
{
    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [Column ("Key")]
    public string Key { get; set; } = null!;

    [Required]
    [Column ("Value")]
    public string Value { get; set; } = null!;
}
