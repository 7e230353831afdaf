/*
 * Entity for the Connector table plus helpers that map it to and from ExtensionDTO. A connector
 * row stores product and licence keys, naming, rent and offline dates, and a version; it has a
 * required project and a set of option rows. FromDTO either builds a new row for a named project
 * or overwrites an existing row from a DTO, finding the project by name in the SerialContext.
 * CopyFrom copies one row's scalar fields and project onto another, and ToDto reads a row back
 * into a DTO.
 */
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace MyIdentity.Server.EntityFramework
{
    [Table("Connector")]
    public sealed class ExtensionEF
    {
        #region Columns
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [Column("ProductKey")]
        public string CleProduit { get; set; }
        [Required]
        [Column("LicenceKey")]
        public string CleLicence { get; set; }
        [Column("Comment")]
        public string Commentaire { get; set; }
        [Column("Name")]
        public string Nom { get; set; }
        [Column("ServerName")]
        public string NomServeur { get; set; }
        [Column("ProLicenseId")]
        public string ProLicenseId { get; set; }
        /// <summary>
        /// The foreign key is named ProjectId, but the class has no property of that name. The
        /// ExtensionEF.Project navigation must therefore be set for the row to save.
        /// </summary>
        [Required]
        [ForeignKey("ProjectId")]
        public ProjectEF Project { get; set; }
        [Required]
        [Column("IsInside")]
        public bool IsInside { get; set; }
        [Column("InsideEditorKey")]
        public string CleEditeurInside { get; set; }
        [Column("InsideEditorName")]
        public string NomEditeurInside { get; set; }
        [Required]
        [Column("IsRent")]
        public bool IsLocatif { get; set; }
        [Column("EndRentDate")]
        public DateTime? DateFinLocation { get; set; }
        [Column("LastConnexionOK")]
        public DateTime? DateDerniereConnexionOK { get; set; }
        [Column("StartOfflineDate")]
        public DateTime? DateDebutOffline { get; set; }
        [Column("Version")]
        public string Version { get; set; }

        //Create Link
        public ICollection<ExtensionOptionEF> ExtensionOptions { get; set; } = new List<ExtensionOptionEF>();
        #endregion
    }


    public static class ExtensionEFHelper
    {
        #region Acces To Member
        /// <summary>
        /// Keeps only connectors whose ProLicenseId is neither null nor empty; as an IQueryable
        /// filter it is applied when the query runs.
        /// </summary>
        internal static IQueryable<ExtensionEF> WhereHasProLicenseId(this IQueryable<ExtensionEF> query)
        {
            return query.Where(e => !string.IsNullOrEmpty(e.ProLicenseId));
        }
        #endregion
        #region ModelMapping

        /// <summary>
        /// A new connector of the named project (SQLiteLicenceHelper.AddExtension); its name is the product key until
        /// the licensing service names it.
        /// </summary>
        internal static ExtensionEF FromDTO(string cleProduit, string cleLicence, string commentaire, string nomProjet, string nomServeur, string version, MyIdentity.Server.ServicePersistanceLicence.SerialContext context)
        {
            // ProLicenseId, the editor fields, the dates and the flags keep their defaults of null
            // and false. Projects.First throws InvalidOperationException when no project has the
            // name nomProjet.
            return new ExtensionEF()
            {
                CleProduit = cleProduit,
                CleLicence = cleLicence,
                Commentaire = commentaire,
                Nom = cleProduit,
                NomServeur = nomServeur,
                Version = version,
                Project = context.Projects.First(p => p.Name == nomProjet),
            };
        }

        /// <summary>
        /// Copies a connector's DTO onto its stored row (SQLiteLicenceHelper.ImportMigratedUsers): the fields that
        /// ToDto reads, the project by its name and the options.
        /// </summary>
        internal static void FromDTO(ExtensionEF target, ExtensionDTO dto, MyIdentity.Server.ServicePersistanceLicence.SerialContext context)
        {
            target.CleProduit = dto.CleProduit;
            target.CleLicence = dto.CleLicence;
            target.Commentaire = dto.Commentaire;
            target.Nom = dto.Nom;
            target.NomServeur = dto.NomServeur;
            // As in the other FromDTO, First throws when no project has the DTO's NomProjet.
            target.Project = context.Projects.First(p => p.Name == dto.NomProjet);
            target.ProLicenseId = dto.ProLicenseId;
            target.IsInside = dto.IsInside;
            target.CleEditeurInside = dto.CleEditeurInside;
            target.NomEditeurInside = dto.NomEditeurInside;
            target.IsLocatif = dto.IsLocatif;
            target.DateFinLocation = dto.DateFinLocation;
            target.DateDerniereConnexionOK = dto.DateDerniereConnexionOK;
            target.DateDebutOffline = dto.DateDebutOffline;
            target.Version = dto.Version;
            // Clearing before adding replaces the whole option set with the DTO's. A DTO with null
            // Options leaves the row with no options instead of failing. For example, options {A,
            // B} stored and {B} in the DTO gives one new row holding B.
            target.ExtensionOptions.Clear();
            foreach (var option in dto.Options ?? [])
                target.ExtensionOptions.Add(new ExtensionOptionEF() { Option = option });
        }

        /// <summary>
        /// Copies Id and the Project reference as well as the scalar fields. Version and
        /// ExtensionOptions on the target are left unchanged.
        /// </summary>
        internal static void CopyFrom(this ExtensionEF target, ExtensionEF src)
        {
            target.Id = src.Id;
            target.Nom = src.Nom;
            target.Commentaire = src.Commentaire;
            target.CleProduit = src.CleProduit;
            target.CleLicence = src.CleLicence;
            target.NomServeur = src.NomServeur;
            target.Project = src.Project;
            target.ProLicenseId = src.ProLicenseId;
            target.IsInside = src.IsInside;
            target.CleEditeurInside = src.CleEditeurInside;
            target.NomEditeurInside = src.NomEditeurInside;
            target.IsLocatif = src.IsLocatif;
            target.DateFinLocation = src.DateFinLocation;
            target.DateDebutOffline = src.DateDebutOffline;
            target.DateDerniereConnexionOK = src.DateDerniereConnexionOK;
        }
        /// <summary>
        /// The second argument is passed as null and the last as the enum's default value. The
        /// Project navigation must be loaded, because a null Project throws a
        /// NullReferenceException on model.Project.Name. The options are copied into a new list of
        /// their enum values.
        /// </summary>
        internal static ExtensionDTO ToDto(ExtensionEF model)
        {
            return new ExtensionDTO(
                model.Id,
                null,
                model.CleProduit,
                model.CleLicence,
                model.Commentaire,
                model.Nom,
                model.NomServeur,
                model.Project.Name,
                model.ProLicenseId,
                model.IsInside,
                model.CleEditeurInside,
                model.NomEditeurInside,
                model.IsLocatif,
                model.DateFinLocation,
                model.DateDerniereConnexionOK,
                model.DateDebutOffline,
                model.Version,
                model.ExtensionOptions.Select(o => o.Option).ToList(),
                default(EnumErreurLicenceLocatives)
                );
        }

        #endregion
    }
}
