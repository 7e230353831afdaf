using System.Linq;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Rule of a field of a model complement: its name must not be the name of another field of the same
/// complement. The complement's fields are read again at each check, so renames and additions are seen.
/// </summary>
public sealed class NomChampUniqueDansComplementModele : RegleBase
{
    private readonly INomChampUniqueVM _champ;
    private readonly ComplementModeleVM _complementModele;

    internal NomChampUniqueDansComplementModele(INomChampUniqueVM champ, ComplementModeleVM complementModele)
    {
        _champ = champ;
        _complementModele = complementModele;
    }

    protected override void InternalVerifier()
    {
        var autres = _complementModele.EnumererChamps(false).OfType<INomChampUniqueVM>().Where(c => !ReferenceEquals(c, _champ));
        IsRespected = !autres.HasByNom(_champ.Nom, c => c.Nom);
        Description = IsRespected ? string.Empty : Traduction.rs_NomDoiventEtreUniques;
    }
}
