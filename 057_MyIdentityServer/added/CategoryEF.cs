using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.Server.EntityFramework
{
    /// <summary>
    /// A licence category of one account, linked to groups through GroupCategory rows: the shape of
    /// 076's CategoryEF, over this store's account and group entities and the licence enums of
    /// MyIdentity.BI that the licence store's helpers compare it with.
    /// </summary>
    [Table("Category")]
    public sealed class CategoryEF
    {
        public CategoryEF()
        {
            _groups = new NavigationCollection<GroupEF, CategoryEF, GroupCategoryEF>(this, GroupCategories);
        }

        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required, Column("AccountId")]
        public int? IdCompte { get; set; }

        [ForeignKey("IdCompte")]
        public CompteEF Compte { get; set; }

        [Required, Column("IsRent")]
        public bool IsRent { get; set; }

        [Required, Column("Type")]
        public EnumLicence TypeLicence { get; set; }

        [Required, Column("Inside")]
        public EnumInside Inside { get; set; }

        [Column("InsideEditorKey")]
        public string CleEditeurInside { get; set; }

        [Column("InsideEditorName")]
        public string NomEditeurInside { get; set; }

        private readonly ICollection<GroupCategoryEF> _groupCategories = new List<GroupCategoryEF>();
        public ICollection<GroupCategoryEF> GroupCategories => _groupCategories;

        private readonly ICollection<GroupEF> _groups;
        [NotMapped]
        public ICollection<GroupEF> GroupsEF => _groups;
    }
}
