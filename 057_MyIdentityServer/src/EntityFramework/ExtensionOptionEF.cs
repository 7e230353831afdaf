/*
 * Entity for the ConnectorOption table. Each row holds one option value and is tied to its
 * connector through the required ConnectorId key, which ExtensionEF.ExtensionOptions collects.
 */
using MyIdentity.BI.MyEnum;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework
{
    [Table("ConnectorOption")]
    public sealed class ExtensionOptionEF
    {
        #region Columns
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        
        [Required]
        [ForeignKey("ConnectorId")]
        public ExtensionEF Extension { get; set; }
        [Required]
        [Column("Option")]
        public EnumOptionExtension Option { get; set; }
        #endregion
    }
}
