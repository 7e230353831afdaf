/*
 * Maps one key and value setting of the IdentityProviderParameter table, where each row belongs to
 * one identity provider.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework;

[Table ("IdentityProviderParameter")]
public sealed class ParametreIdentityProviderEF
{
    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [Column ("IdentityProviderId")]
    public int IdIdentityProvider { get; set; }

    /// <summary>
    /// Bound through IdIdentityProvider and declared non-nullable and required, so every setting
    /// has its provider.
    /// </summary>
    [ForeignKey ("IdIdentityProvider")]
    [Required]
    public IdentityProviderEF IdentityProvider { get; set; } = null!;

    [Required]
    [Column ("Key")]
    public string Key { get; set; } = null!;

    [Required]
    [Column ("Value")]
    public string Value { get; set; } = null!;
}
