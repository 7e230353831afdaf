/*
 * Maps the "Group_" table: a name, the owning account, an AD flag and a SID. Users and categories
 * are many-to-many through UserGroupEF and GroupCategoryEF link rows held in UserGroups and
 * GroupCategories. UsersEF and CategoriesEF are unmapped NavigationCollection views over those
 * lists: reading them walks the links, and adding to them creates link rows that point back at
 * this group.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [Table("Group_")]
    public sealed class GroupEF
    {
        /// <summary>
        /// All field initializers run before this body, so both link lists exist when they are
        /// passed in. This holds even though _groupCategories is declared further down.
        /// </summary>
        public GroupEF()
        {
            _users = new NavigationCollection<UserEF, GroupEF, UserGroupEF>(this, UserGroups);
            _categories = new NavigationCollection<CategoryEF, GroupEF, GroupCategoryEF>(this, GroupCategories);
        }

        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Required, Column("AccountId")]
        public int IdCompteGroup { get; set; }

        [ForeignKey("IdCompteGroup")]
        public CompteEF Compte { get; set; }

        [Required, Column("IsAD")]
        public bool IsAD { get; set; }

        [Column("SID")]
        public string SID { get; set; }

        #region UserGroup

        /// <summary>
        /// The list is created once and never replaced, because the UsersEF view keeps a reference
        /// to this same instance.
        /// </summary>
        private readonly ICollection<UserGroupEF> _userGroups = new List<UserGroupEF>(); 
        public ICollection<UserGroupEF> UserGroups => _userGroups;

        private readonly ICollection<UserEF> _users;
        [NotMapped]
        public ICollection<UserEF> UsersEF => _users;

        #endregion UserGroup

        #region GroupCategory

        private readonly ICollection<GroupCategoryEF> _groupCategories = new List<GroupCategoryEF>();
        public ICollection<GroupCategoryEF> GroupCategories => _groupCategories;

        private readonly ICollection<CategoryEF> _categories;
        [NotMapped]
        public ICollection<CategoryEF> CategoriesEF => _categories;

        #endregion GroupCategory
    }
}
