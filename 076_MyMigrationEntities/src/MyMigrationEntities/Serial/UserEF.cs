using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    /// <summary>
    /// Maps to "User"; the user always belongs to an account because IdCompte is a non-nullable
    /// int.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Schema.Table("User")]
    public sealed class UserEF
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Identifiant du compte.
        /// </summary>
        [Required]
        [System.ComponentModel.DataAnnotations.Schema.Column("AccountId")]
        public int IdCompte { get; set; }

        /// <summary>
        /// Compte de l'utilisateur.
        /// </summary>
        [ForeignKey("IdCompte")]
        public CompteEF Compte { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Login")]
        [Required]
        public string Login { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("LastName")]
        public string LastName { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("FirstName")]
        public string FirstName { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Email")]
        public string Email { get; set; }

        /// <summary>
        /// Mot de passe.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("Password")]
        public string MotDePasseCrypted { get; set; }

        /// <summary>
        /// Indique si l'utilisateur a le droit de créer des projets.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("IsProjectCreator")]
        [Required]
        public bool IsProjectCreator { get; set; } = false;

        /// <summary>
        /// Indique si l'utilisateur est un utilisateur Active Directory.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("IsAD")]
        [Required]
        public bool IsAD { get; set; }

        /// <summary>
        /// Identifiant de sécurité de l'utilisateur AD.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("SID")]
        public string Sid { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est actif.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("IsActive")]
        [Required]
        public bool IsActive { get; set; } = false;

        /// <summary>
        /// The column name starts with a lowercase letter, unlike the other columns; case matters
        /// on case-sensitive databases.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("isLocked")]
        [Required]
        public bool IsLocked { get; set; }

        /// <summary>
        /// Date de fin de validité de l'utilisateur.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("EndEvaluationDate")]
        public DateTime? EndEvaluationDate { get; set; }

        /// <summary>
        /// Read-only wrapper over a private property; the list is created in the constructor, so it
        /// is never null.
        /// </summary>
        public List<LicenceEF> Licences 
        { 
            get {  return licences; } 
        }

        public List<SessionEF> Sessions
        {
            get { return sessions; }
        }

        public ICollection<UserGroupEF> UserGroups { get; private set; } = new List<UserGroupEF>();

        // on doit définir des collections non databaseable qui ne sont pas dfonctionnelles dans EF mais qui permettentde travailler plus facilement en C#.
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public ICollection<GroupEF> GroupsEF { get; private set; }

        /// <summary>
        /// GroupsEF is built over the same UserGroups instance, so UserGroups must be assigned
        /// before this line, which its initializer ensures.
        /// </summary>
        public UserEF()
        {
            // Changes made through GroupsEF are meant to go through UserGroups, the collection
            // that is actually mapped.
            GroupsEF = new NavigationCollection<GroupEF, UserEF, UserGroupEF>(this, UserGroups);
            licences = new List<LicenceEF>();
            sessions = new List<SessionEF>();
        }

        /// <summary>
        /// Private, so the mapping is reached only through the public Licences getter.
        /// </summary>
        List<LicenceEF> licences { get; set; }

        List<SessionEF> sessions { get; set; }

    }
}
