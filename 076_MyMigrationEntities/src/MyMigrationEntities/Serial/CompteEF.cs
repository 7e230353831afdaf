/*
 * Maps the "Account" table: licence key, account name, edition, Active Directory settings, an
 * automatic sync flag, an embedded evaluation end date and manual process state. It also holds the
 * account's users, groups, embedded entries, projects and categories. These lists are created once
 * in the constructor and exposed through getter-only properties, so callers change their contents
 * but cannot replace them.
 */
using MyMigrationEntities.Divers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [Table("Account")]
    public sealed class CompteEF
    {
        /// <summary>
        /// Creating every list here means a new account never exposes a null collection, even
        /// before anything is loaded.
        /// </summary>
        public CompteEF()
        {
            _users = new List<UserEF>();
            _groups = new List<GroupEF>();
            _projects = new List<ProjectEF>();
            _embeddeds = new List<EmbeddedEF>();
            _categories = new List<CategoryEF>();
        }

        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required, Column("LicenseKey")]
        public string CleLicence { get; set; }

        [Required, Column("AccountName")]
        public string NomCompte { get; set; }

        [Required, Column("Edition")]
        public EnumEditionProduit Edition { get; set; }

        [Required, Column("IsActiveDirectory")]
        public bool IsActiveDirectoryServeur { get; set; }


        /// <summary>
        /// This is optional text alongside IsActiveDirectoryServeur; no code here ties one to the
        /// other.
        /// </summary>
        [Column("ActiveDirectory")]
        public string ActiveDirectory { get; set; }

        [Required, Column("IsSynchroAuto")]
        public bool IsSynchroAuto { get; set; }

        /// <summary>
        /// Nullable, so an account with no stored evaluation end holds null.
        /// </summary>
        [Column("EmbeddedEndEvaluationDate")]
        public DateTime? EmbeddedEndEvaluationDate { get; set; }

        [Required, Column("IsManualProcessPending")]
        public bool IsManualProcessPending { get; set; }

        [Column("ManualProcessKey")]
        public string ManualProcessKey { get; set; }

        #region Liste

        private readonly List<UserEF> _users;
        /// <summary>
        /// The entities in these lists point back through their own account keys, for example
        /// GroupEF.IdCompteGroup and EmbeddedEF.IdCompte.
        /// </summary>
        public List<UserEF> UsersEF => _users;

        private readonly List<GroupEF> _groups;
        public List<GroupEF> GroupesEF => _groups;

        private readonly List<EmbeddedEF> _embeddeds;
        public List<EmbeddedEF> EmbeddedsEF => _embeddeds;

        private readonly List<ProjectEF> _projects;
        public List<ProjectEF> ProjectsEF => _projects;

        private readonly List<CategoryEF> _categories;
        public List<CategoryEF> CategoriesEF => _categories;

        #endregion Liste
    }
}
