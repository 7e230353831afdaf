/*
 * Validation rule for a link-definition window. When the window has more than one link detail, at
 * least two must be checked. Then, the fields chosen in all details must not mix incompatible
 * kinds. Numbers go only with numbers, and "other" fields only with other fields. Text and dates
 * may be linked to each other.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Linq;

internal sealed class LiaisonFieldsRule : RegleBase
{
    private readonly FenetreLiaisonDC _fenetreLiaison;

    public LiaisonFieldsRule(FenetreLiaisonDC fenetreLiaison)
    {
        _fenetreLiaison = fenetreLiaison;
    }

    protected override void InternalVerifier()
    {
        var nombreLiaisonSelectionne = _fenetreLiaison.LiaisonsDetails.Count(l => l.IsChecked);

        // With a single detail this count check is skipped; with two or more, fewer than two
        // checked fails.
        if (_fenetreLiaison.LiaisonsDetails.Count > 1 && nombreLiaisonSelectionne < 2)
        {
            IsRespected = false;
            Description = Traduction.rs_UneLiaisonDoitFaireSurDeuxChamps;
            return;
        }

        // Details with no selected field are ignored, so an incomplete selection can't trigger the
        // type check.
        var champs = _fenetreLiaison.LiaisonsDetails
            .Select(l => l.GetSelecteur().SelectedItem?.Valeur)
            .Where(c => c != null)
            .ToList();

        // Example: text with date passes; number with text fails; date with a boolean-like field
        // fails because that field counts as "other".
        if (champs.Any(c =>
                IsNumerique(c) && champs.Any(c2 => IsAutre(c2) || IsTexte(c2) || IsDate(c2)) ||
                IsAutre(c) && champs.Any(c2 => IsNumerique(c2) || IsTexte(c2) || IsDate(c2)) ||
                IsTexte(c) && champs.Any(c2 => IsNumerique(c2) || IsAutre(c2)) ||
                IsDate(c) && champs.Any(c2 => IsNumerique(c2) || IsAutre(c2))))
        {
            IsRespected = false;
            Description = string.Format(Traduction.rs_LaisonChampsTypeDifferent);
            return;
        }

        // Reached only when both checks pass, which also clears any earlier failure message.
        IsRespected = true;
        Description = string.Empty;
    }

    private static bool IsNumerique(Champ champ) => champ.Type.IsNumerique();

    private static bool IsDate(Champ champ) => champ.Type.IsDateOuHeure();

    private static bool IsTexte(Champ champ) => champ.Type == EnumChamp.Texte;

    /// <summary>
    /// Any other field kind (boolean, identifier, ...).
    /// </summary>
    private static bool IsAutre(Champ champ) => !IsNumerique(champ) && !IsDate(champ) && !IsTexte(champ);
}
