/*
 * Entity Framework entity for the Account table, holding one licensed account: its licence key,
 * account name, product edition, sync and manual-process flags, and an optional link to an
 * identity provider row. The parameterless constructor creates the five child lists, so they start
 * empty rather than null. The profile constructor runs it first and then copies the login, account
 * name, edition and the profile's identity provider id. Each child list is reached through a
 * get-only property that returns the private list itself.
 */
using MyCipher.Database;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using MyIdentity.BI;
using GalroVik.FW;
using MyIdentityProvider.Abstraction.MyEnum;

namespace MyIdentity.Server.EntityFramework
{
    [Table($"Account")]
    public sealed class CompteEF
    {
        public CompteEF()
        {
            this._users = new List<UserEF>();
            this._groupes = new List<GroupEF>();
            _projects = new List<ProjectEF>();
            _embeddeds = new List<EmbeddedEF>();
            _categories = new List<CategoryEF>();
        }
        /// <summary>
        /// An account built from the profile that the identity provider returns for a licence key.
        /// </summary>
        public CompteEF(MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI.DTO.ProfilDTO profil) : this()
        {
            this.Login = profil.Login;
            this.NomCompte = profil.NomCompte;
            this.Edition = profil.Edition;
            // The profile's provider id goes only into the initial-provider column; the
            // IdIdentityProvider foreign key stays null until it is assigned separately.
            this.IdIdentityProviderInitial = profil.IdIdentityProvider;
        }
        #region Colonnes
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [Column($"LicenseKey")]
        public string CleLicence { get; set; }
        [Required]
        [Column($"AccountName")]
        public string NomCompte { get; set; }
        [Required]
        [Column($"Edition")]
        public EnumEditionProduit Edition { get; set; }
        [Required]
        [Column($"IsSynchroAuto")]
        public bool IsSynchroAuto { get; set; }
        
        [Column($"EmbeddedEndEvaluationDate")]
        public Nullable<DateTime> EmbeddedEndEvaluationDate { get; set; }
        [Required]
        [Column($"IsManualProcessPending")]
        public bool IsManualProcessPending { get; set; }
        
        [Column($"ManualProcessKey")]
        public string ManualProcessKey { get; set; }
        
        /// <summary>
        /// A nullable foreign key: null means the account has no IdentityProvider row linked, and
        /// the IdentityProvider navigation is then null too.
        /// </summary>
        [Column($"IdentityProviderId")]
        public int? IdIdentityProvider { get; set; }

        [ForeignKey(nameof(IdIdentityProvider))]
        public IdentityProviderEF IdentityProvider { get; set; }

        // The account's login and the identity provider that its profile named, as
        // SQLiteLicenceHelper.LoadCompteAsync matches and keeps them.
        [Column($"Login")]
        public string Login { get; set; }

        /// <summary>
        /// This column is not nullable, so an account built with the parameterless constructor
        /// stores 0 here until it is set.
        /// </summary>
        [Column($"IdentityProviderInitialId")]
        public int IdIdentityProviderInitial { get; set; }

        /// <summary>
        /// These properties have no setter and return the same list instance each time, so callers
        /// add or remove items in place rather than replacing the collection.
        /// </summary>
        public List<UserEF> UsersEF => this._users;
        public List<GroupEF> GroupesEF => this._groupes;
        public List<EmbeddedEF> EmbeddedsEF => this._embeddeds;
        public List<ProjectEF> ProjectsEF => this._projects;
        public List<CategoryEF> CategoriesEF => this._categories;
        #endregion
        #region PrivateMember
        private List<UserEF> _users;
		private List<GroupEF> _groupes;
		private List<EmbeddedEF> _embeddeds;
		private List<ProjectEF> _projects;
        private List<CategoryEF> _categories;
        #endregion
    }
}
