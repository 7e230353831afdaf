/*
 * Maps one row of the License table, tied to an optional user and to a category whose rent flag
 * and licence data drive the helpers. LicenceHelper decides whether a licence is active, copies
 * stored values from one entity to another, and converts to and from AuthLicenceDTO. IsActive and
 * ConvertToNewDTO dereference Category without a check, so the category must be loaded before
 * either is called.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyIdentity.Server.EntityFramework;

[Table("License")]
public sealed class LicenceEF
{
    [Key]
    [DatabaseGenerated (DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Column ("UserId")]
    public int? IdUser { get; set; }

    [ForeignKey ("IdUser")]
    public UserEF? User { get; set; } = null;

    /// <summary>
    /// The property type still allows null before saving, so IsActive checks HasValue before
    /// anything else.
    /// </summary>
    [Required]
    [Column ("ActivateDate")]
    public DateTime? DateActivation { get; set; }

    [Column ("EndRentDate")]
    public DateTime? DateFinLocation { get; set; }

    [Column ("LastConnexionOK")]
    public DateTime? DateDerniereConnexionOK { get; set; }

    [Column ("StartOfflineDate")]
    public DateTime? DateDebutOffline { get; set; }

    [Required]
    [Column ("LicenseId")]
    public string IdLicence { get; set; } = null!;

    [Required]
    [Column ("CategoryId")]
    public int? IdCategory { get; set; } = null;

    [ForeignKey ("IdCategory")]
    public CategoryEF? Category { get; set; } = null;
}

public static class LicenceHelper
{
    public static bool IsActive (this LicenceEF licence)
    {
        if (!licence.DateActivation.HasValue)
        {
            return false;
        }

        // Only rented categories expire, and a rented licence with no end date stays active. The
        // end date is compared with today at midnight, so an end date on the 10th still counts as
        // active on the 10th and inactive from the 11th.
        if (licence.Category!.IsRent)
        {
            if (licence.DateFinLocation.HasValue)
            {
                if (DateTime.Today > licence.DateFinLocation)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Id, IdUser and both navigations stay untouched, and a null IdCategory in the original keeps
    /// the copy's current category.
    /// </summary>
    public static void CopyEF (this LicenceEF copy, LicenceEF original)
    {
        copy.IdLicence = original.IdLicence;
        copy.DateActivation = original.DateActivation;
        copy.DateFinLocation = original.DateFinLocation;
        copy.DateDerniereConnexionOK = original.DateDerniereConnexionOK;
        copy.DateDebutOffline = original.DateDebutOffline;
        if (original.IdCategory.HasValue)
        {
            copy.IdCategory = original.IdCategory;
        }
    }

    public static MyIdentity.BI.DTO.AuthLicenceDTO ConvertToNewDTO (LicenceEF licence)
    {
        return new MyIdentity.BI.DTO.AuthLicenceDTO (
            licence.Id,
            licence.IdLicence,
            licence.DateActivation,
            licence.Category!.IsRent,
            licence.DateFinLocation,
            licence.DateDerniereConnexionOK,
            licence.DateDebutOffline,
            (MyIdentity.BI.MyEnum.EnumLicence)licence.Category.TypeLicence,
            (MyIdentity.BI.MyEnum.EnumInside)licence.Category.Inside,
            licence.Category.CleEditeurInside,
            licence.Category.NomEditeurInside);
    }

    /// <summary>
    /// Only the licence's own values come back, while IdUser, IdCategory and both navigations stay
    /// null.
    /// </summary>
    internal static LicenceEF FromDTO (MyIdentity.BI.DTO.AuthLicenceDTO dto)
    {
        return new LicenceEF()
        {
            Id = dto.Id,
            IdLicence = dto.IdLicence,
            DateActivation = dto.DateActivation,
            DateFinLocation = dto.DateFinLocation,
            DateDerniereConnexionOK = dto.DateDerniereConnexionOK,
            DateDebutOffline = dto.DateDebutOffline
        };
    }
    
}
