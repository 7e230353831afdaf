/*
 * Describes one user row for Entity Framework in the table "UserCenter": a database-generated key,
 * a login and licence id that must be supplied, creation and last-access timestamps, and a list of
 * FavorisCenterEF entries that belongs to the user.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyPersistanceCenter.Server.Entity
{
    [Table("UserCenter")]
    public sealed class UserCenterEF
    {
        private int userId;
        private string login;
        private string licenceId;
        private System.DateTime createDate;
        private System.DateTime accessDate;
        /// <summary>
        /// Created with the entity and never reassigned, so Favoris is an empty list rather than
        /// null until items are added.
        /// </summary>
        private readonly List<FavorisCenterEF> favoris = new List<FavorisCenterEF>();

        public UserCenterEF()
        {
        }

        /// <summary>
        /// The database assigns this value on insert, so a new instance keeps 0 until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        /// <summary>
        /// The required modifier forces object initializers to set Login and LicenceId, e.g. new
        /// UserCenterEF { Login = "a", LicenceId = "b" }.
        /// </summary>
        [Required]
        public required string Login
        {
            get
            {
                return login;
            }
            set
            {
                login = value;
            }
        }

        [Required]
        public required string LicenceId
        {
            get
            {
                return licenceId;
            }
            set
            {
                licenceId = value;
            }
        }

        [Required]
        [Column("CreateDate")]
        public System.DateTime CreateDate
        {
            get
            {
                return createDate;
            }
            set
            {
                createDate = value;
            }
        }

        [Required]
        [Column("AccessDate")]
        public System.DateTime AccessDate
        {
            get
            {
                return accessDate;
            }
            set
            {
                accessDate = value;
            }
        }

        /// <summary>
        /// Getter only: callers change the list's contents but cannot replace it.
        /// </summary>
        public List<FavorisCenterEF> Favoris => favoris;
    }
}
