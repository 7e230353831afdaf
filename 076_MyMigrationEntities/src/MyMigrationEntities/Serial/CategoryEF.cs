/*
 * Maps the "Category" table: each category belongs to an account through IdCompte and carries a
 * licence type, an inside mode and inside editor details. Its many-to-many link to groups is
 * stored as GroupCategoryEF rows in GroupCategories. GroupsEF is an unmapped view over those same
 * rows.
 */
using MyMigrationEntities.Divers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyMigrationEntities.Serial
{
    [Table("Category")]
    public sealed class CategoryEF
    {
        public CategoryEF()
        {
            // Field initializers run before the constructor body, so GroupCategories already
            // returns a list here. The view and the mapped list share that list, so a group added
            // through GroupsEF becomes a link row.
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

        #region GroupCategory

        private readonly ICollection<GroupCategoryEF> _groupCategories = new List<GroupCategoryEF>();
        public ICollection<GroupCategoryEF> GroupCategories => _groupCategories;

        private readonly ICollection<GroupEF> _groups;
        /// <summary>
        /// NotMapped keeps this derived view out of the model; the link rows are what get stored.
        /// </summary>
        [NotMapped]
        public ICollection<GroupEF> GroupsEF => _groups;

        #endregion GroupCategory
    }
}
