namespace MyIdentity.BI.Classe;

using MyCore.FW.Helper;
using System;
using MyIdentity.BI.MyEnum;

/// <summary>
/// Correspond à la catégorie de licence pour les groupes systèmes
/// </summary>
public sealed class CategorieSysteme : IEquatable<CategorieSysteme>
{
    /// <summary>
    /// Définie si c'est une licence locative : pay as use
    /// </summary>
    public bool IsRent { get; }
    /// <summary>
    /// Le type de licence
    /// </summary>
    public EnumLicence Type { get; }
    /// <summary>
    /// Le type de licence Inside
    /// </summary>
    public EnumInside Inside { get; }
    /// <summary>
    /// La clé Inside pour lui permettre de se connecter à FireBi
    /// </summary>
    public string InsideEditorKey { get; }
    /// <summary>
    /// Le nom du groupe de la licence Inside
    /// </summary>
    public string InsideEditorName { get; }

    /// <summary>
    /// Catégorie défini dans un groupe système
    /// </summary>
    /// <param name="isRent">Permet - ou non - l'affectation en location</param>
    /// <param name="type">Le type Fire de licence</param>
    /// <param name="inside">Le type Inside de licence</param>
    /// <param name="insideEditorKey">Uniquement pour les licences Inside, sinon null. La clé Inside pour lui permettre de se connecter à FireBi</param>
    /// <param name="insideEditorName">Uniquement pour les licences Inside, sinon null. Le nom du groupe de la licence Inside</param>
    /// <summary>La catégorie d'un compte telle que le magasin des licences la rend (057 Authentification)</summary>
    public CategorieSysteme(MyIdentity.BI.DTO.CategorieDTO categorie)
        : this(categorie.IsLocatif, categorie.Type, categorie.Inside, categorie.CleEditeurInside, categorie.NomEditeurInside) { }

    public CategorieSysteme(bool isRent, EnumLicence type, EnumInside inside, string insideEditorKey = null, string insideEditorName = null)
    {
        IsRent = isRent;
        Type = type;
        Inside = inside;
        InsideEditorKey = insideEditorKey;
        InsideEditorName = insideEditorName;
    }

    /// <summary>
    /// Verification
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(CategorieSysteme other)
    {
        // An instance is never equal to null.
        if (other == null) return false;

        if (ReferenceEquals(this, other)) return true;
        
        // InsideEditorName takes no part in equality, so two categories differing only by name are
        // equal; GetHashCode uses the same four fields and must stay in step with this.
        return IsRent == other.IsRent && Type == other.Type && Inside == other.Inside &&
               InsideEditorKey == other.InsideEditorKey;
    }

    /// <summary>
    /// Verification
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;

        return obj is CategorieSysteme other && Equals(other);
    }


    public override int GetHashCode()
    {
        // Any field added to Equals must be added here too, or equal categories could hash
        // differently.
        return HashCodeHelper.GetHashCode(IsRent, Type, Inside, InsideEditorKey);
    }
}
