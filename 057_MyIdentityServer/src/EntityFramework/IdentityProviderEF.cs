/*
 * Entity for the IdentityProvider table: a required name and provider type, and a list of
 * parameter rows that the constructor creates empty. CompteEF links to it through its nullable
 * IdIdentityProvider key.
 */
using MyIdentityProvider.Abstraction.MyEnum;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework
{
    [Table("IdentityProvider")]
    public sealed class IdentityProviderEF
    {
        public IdentityProviderEF()
        {
            this._parametres = new List<ParametreIdentityProviderEF> ();
        }
        #region Columns
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        
        [Required]
        [Column("Name")]
        public string Nom { get; set; }

        [Required]
        [Column("IdentityProviderType")]
        public EnumIdentityProviderType IdentityProviderType { get; set; }

        /// <summary>
        /// Get-only and backed by a readonly field, so this is always the list created in the
        /// constructor; parameters are added to it in place.
        /// </summary>
        public List<ParametreIdentityProviderEF> Parametres => this._parametres;

        #endregion
        #region PrivateMember
        private readonly List<ParametreIdentityProviderEF> _parametres;
        #endregion
    }
}
