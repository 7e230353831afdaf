using System;
using System.Collections.Generic;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;

namespace MyIdentity.BI.Classe;

/// <summary>
/// Informations liées à l'identiication des licences des utilisateurs FireEmbedded
/// </summary>
public sealed partial class EmbeddedLicence
{
    public int Id { get; private set; }

    public bool IsLicenceEmbeddedRent { get; private set; }
    
    /// <summary>
    /// Compare les informations stockés en Base à la référence de licence.
    /// Permet de requetter pour nunttoyer les licences qui ne sont pas les bonnes
    /// </summary>
    public bool IsLicenceEmbeddedRentDesynchro => HasGroupeEmbeddedRent != IsLicenceEmbeddedRent;
    
    public bool HasGroupeEmbeddedRent
    {
        get
        {
            // Matches only a rent Embedded category with no Inside key; equality ignores
            // InsideEditorName, so a differing name still matches.
            return Groupe != null && 
                   Groupe.IsGroupeOf(
                       new CategorieSysteme(isRent:true, MyEnum.EnumLicence.Embedded
                           , MyEnum.EnumInside.Non, null, null)
                       );
        }
    }
       
    private string licenceIdRent;
    
    #region --------- Groupe

    /// <summary>
    /// Infos liées aux groupes système
    /// </summary>
    public GroupeSysteme Groupe { get; set; }

    #endregion


    public void InitialiserFromDTO(EmbeddedLicenceDTO userDto)
    {
        Id = userDto.Id;
        IsLicenceEmbeddedRent = userDto.IsEmbeddedRent;
        this.licenceIdRent = userDto.IdLicenceEmbeddedRent;
    }

    public IEnumerable<EntreeLiberationLicenceDTO> GetLiberation()
    {
        // Yields nothing when no rent licence is held, so callers get an empty sequence rather
        // than null.
        if (IsLicenceEmbeddedRent)
            yield return new EntreeLiberationLicenceDTO { Type = MyEnum.EnumLicence.Embedded, IsLocatif = true, IdLicence = this.licenceIdRent };
    }

    public IEnumerable<EntreeAttributionLicenceDTO> GetAttributions()
    {
        if (IsLicenceEmbeddedRent)
            yield return new EntreeAttributionLicenceDTO { Type = MyEnum.EnumLicence.Embedded, IsLocatif = true };
    }

    /// <summary>
    /// Attribue une nouvelle licence
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isLocatif"></param>
    /// <param name="idLicence"></param>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public void AffecterLicence(EnumLicence type, bool isLocatif, string idLicence)
    {
        switch (type)
        {
            case EnumLicence.Embedded:
                // A non-rent Embedded assignment is accepted but changes nothing.
                if (isLocatif)
                {
                    IsLicenceEmbeddedRent = true;
                    licenceIdRent = idLicence;
                }
                break;
            default:
                // Only Embedded is handled here; any other licence type throws.
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }

    /// <summary>
    /// Libère une licence
    /// </summary>
    /// <param name="idLicence"></param>
    /// <returns></returns>
    public SortieLiberationLicence? LibererLicence(int idLicence)
    {
        SortieLiberationLicence? sortie = null;
        // Compares the decimal text of the id with the stored string, so 42 matches "42" but not
        // "042"; a stored null or empty id never matches.
        if (idLicence.ToString() == licenceIdRent)
        {
            IsLicenceEmbeddedRent = false;
            // Cleared to empty so a second release of the same id returns null.
            licenceIdRent = string.Empty;
            sortie = new SortieLiberationLicence(idLicence, true, EnumLicence.Embedded);
        }

        return sortie;
    }

    /// <summary>
    /// Verification si cette licence doit etre libérée
    /// </summary>
    /// <param name="idLicence"></param>
    /// <returns></returns>
    public bool IsLicenceALiberer(int idLicence)
    {
        // Same string comparison as LibererLicence, so this predicts exactly whether that call
        // will release.
        return idLicence.ToString() == licenceIdRent;
    }
}
