/*
 * Each row is one link between a group and a category in the "GroupCategory" table. Both
 * INavigable interfaces are implemented explicitly, so NavigationCollection reads or sets Group or
 * Category through a single Navigation member chosen by the interface type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [Table("GroupCategory")]
    public sealed class GroupCategoryEF : INavigable<GroupEF>, INavigable<CategoryEF>
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required, Column("GroupId")]
        public int IdGroup { get; set; }

        [ForeignKey("IdGroup")]
        public GroupEF Group { get; set; }
        GroupEF INavigable<GroupEF>.Navigation { get => Group; set => Group = value; }


        [Required, Column("CategoryId")]
        public int IdCategory { get; set; }

        [ForeignKey("IdCategory")]
        public CategoryEF Category { get; set; }
        CategoryEF INavigable<CategoryEF>.Navigation { get => Category; set => Category = value; }
    }
}
