/*
 * Join entity for the GroupCategory table. It links one group to one category through two required
 * keys. Each side is also exposed as INavigable<T>.Navigation through an explicit implementation
 * that reads and writes the same Group or Category property, so code typed on the interface can
 * reach either end.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework
{
    [Table("GroupCategory")]
    public sealed class GroupCategoryEF : INavigable<GroupEF>, INavigable<CategoryEF>
    {
        #region Columns
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Required]
        [Column("GroupId")]
        public int IdGroup { get; set; }
        [ForeignKey(nameof(IdGroup))]
        public GroupEF Group { get; set; }
        #region ILink
        GroupEF INavigable<GroupEF>.Navigation { get => this.Group; set => this.Group = value; }
        #endregion
        [Required]
        [Column("CategoryId")]
        public int IdCategory { get; set; }
        [ForeignKey(nameof(IdCategory))]
        public CategoryEF Category { get; set; }
        #region ILink
        CategoryEF INavigable<CategoryEF>.Navigation { get => this.Category; set => this.Category = value; }
        #endregion
        #endregion
    }
}
