/*
 * Maps the UserGroup join row that links one user to one group; implementing INavigable for both
 * types lets a NavigationCollection reach either end of the row, as UserEF does for its groups.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace MyIdentity.Server.EntityFramework;

[Table("UserGroup")]
public sealed class UserGroupEF : INavigable<GroupEF>, INavigable<UserEF>
{
    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [Column ("UserId")]
    public int IdUser { get; set; }

    [ForeignKey ("IdUser")]
    public UserEF? User { get; set; } = null;

    /// <summary>
    /// The null-forgiving getter still returns null if User was not loaded.
    /// </summary>
    UserEF INavigable<UserEF>.Navigation
    {
        get => User!;
        set => User = value;
    }

    [Required]
    [Column ("GroupId")]
    public int IdGroup { get; set; }

    [ForeignKey ("IdGroup")]
    public GroupEF? Group { get; set; } = null;

    GroupEF INavigable<GroupEF>.Navigation
    {
        get => Group!;
        set => Group = value;
    }
}
