/*
 * Join row between the User and Group tables, holding one user id and one group id. UserEF passes
 * its UserGroups collection to NavigationCollection to expose GroupsEF.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [System.ComponentModel.DataAnnotations.Schema.Table("UserGroup")]
    public sealed class UserGroupEF : INavigable<GroupEF>, INavigable<UserEF>
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("UserId")]
        public int IdUser { get; set; }

        [ForeignKey("IdUser")]
        public UserEF User { get; set; }

        /// <summary>
        /// Explicit interface implementation, needed because the class implements INavigable twice
        /// and each Navigation must return a different type.
        /// </summary>
        UserEF INavigable<UserEF>.Navigation { get => User; set => User = value; }

        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("GroupId")]
        public int IdGroup { get; set; }

        [ForeignKey("IdGroup")]
        public GroupEF Group { get; set; }

        /// <summary>
        /// Reading or writing Navigation through INavigable&lt;GroupEF&gt; goes straight to the
        /// Group property.
        /// </summary>
        GroupEF INavigable<GroupEF>.Navigation { get => Group; set => Group = value; }
    }
}
