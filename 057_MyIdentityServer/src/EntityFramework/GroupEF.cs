/*
 * Entity for the Group_ table: a named group of one account, with an IsAD flag and an SID. Its
 * membership is stored in two mapped join collections, UserGroups and GroupCategories. UsersEF and
 * Categories are not mapped; they are NavigationCollection views, built in the constructor over
 * those join collections, that present the users and categories directly.
 */
using MyIdentity.BI;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework
{
    [Table("Group_")]
    public sealed class GroupEF
    {
        public GroupEF()
        {
            // Property initialisers run before the constructor body, so UserGroups and
            // GroupCategories already hold their lists here. Each view is given this group and the
            // join collection it wraps.
            this._users = new NavigationCollection<UserEF, GroupEF, UserGroupEF>(this, this.UserGroups);
            this._categories = new NavigationCollection<CategoryEF, GroupEF, GroupCategoryEF>(this, this.GroupCategories);
        }
        #region Columns
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Column("Name")]
        public string Name { get; set; }
        [Required]
        [Column("AccountId")]
        public int IdCompteGroup { get; set; }

        [ForeignKey(nameof(IdCompteGroup))]
        public CompteEF Compte { get; set; }
        [Required]
        [Column("IsAD")]
        public bool IsAD { get; set; }
        [Column("SID")]
        public string SID { get; set; }
        public ICollection<UserGroupEF> UserGroups { get; } = new List<UserGroupEF>();

        [NotMapped]
        public ICollection<UserEF> UsersEF => this._users;

        public ICollection<GroupCategoryEF> GroupCategories { get; } = new List<GroupCategoryEF>();

        [NotMapped]
        public ICollection<CategoryEF> Categories => this._categories;
        #endregion

        #region PrivateMember
        private readonly ICollection<UserEF> _users;
        private readonly ICollection<CategoryEF> _categories;
        #endregion
    }
}
