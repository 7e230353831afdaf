/*
 * Checks whether a calculated field's aggregation and report status agree with its formula. IsOk
 * takes the formula text with identifiers from the owning view model and looks up the field
 * references it contains. It then picks a rule depending on whether any reference carries an
 * aggregation prefix, or the text has an ambiguous double bracket.
 */
using System;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class CalculatedFieldDescription : ChampDescriptionNommed
{
    /// <summary>
    /// Field whose IsChampReport flag and Agregation value IsOk checks against the formula.
    /// </summary>
    private readonly Champ _champ;
    private readonly ContainerGenerateurIdentifiantChamp _containerGenerateurIdentifiantChamp;
    /// <summary>
    /// Supplies the formula text (TexteFormuleAvecIdentifiant) that every branch of IsOk reads.
    /// </summary>
    private readonly IProprieteChampCalculedVM<Champ> _proprieteChampCalculedVM;

    public CalculatedFieldDescription(
        Champ champ,
        ContainerGenerateurIdentifiantChamp containerGenerateurIdentifiantChamp,
        IReadOnlyTableCorrespondanceOwner proprietaire,
        IProprieteChampCalculedVM<Champ> ownerChampCalcule)
        : base(
            champ,
            containerGenerateurIdentifiantChamp,
            proprietaire)
    {
        this._champ = champ;
        this._containerGenerateurIdentifiantChamp = containerGenerateurIdentifiantChamp;
        this._proprieteChampCalculedVM = ownerChampCalcule;
    }

    public override bool IsOk()
    {
        // Only lookups reported as successful are kept, so a formula whose lookups all fail goes
        // to the no-reference branch at the end.
        var lst = MoteurTraductionChampFormule.RetrouverChampsDansFormuleParIdentifiant(_proprieteChampCalculedVM.TexteFormuleAvecIdentifiant,
            _containerGenerateurIdentifiantChamp, false).Where(x => x.RetourOK).ToList();
        var count = _proprieteChampCalculedVM.TexteFormuleAvecIdentifiant.Length;
        bool isOk;
        if (lst.Any())
        {
            // One prefixed reference is enough; the field must then be a report field that is
            // itself aggregated.
            bool hasPrefixeDejaAgregue = lst.Any(x => MoteurTraductionChampFormule.RetrouverPrefixeAgregationDansFormuleParIdentifiant(x.RetourType.IdentifiantFormule).RetourOK);
            if (hasPrefixeDejaAgregue)
            {
                isOk = _champ.IsChampReport && EnumAgregationHelper.IsAgreged(_champ.Agregation);
            }
            else
            {
                var lastLeftBracket = _proprieteChampCalculedVM.TexteFormuleAvecIdentifiant.LastIndexOf('[');
                // lastLeftBracket > 0 keeps index minus one in range; for "x[[y]" the last '[' is
                // at 2 and position 1 is also '[', so the ambiguous branch runs.
                if (lastLeftBracket > 0 && count > 1 && _proprieteChampCalculedVM.TexteFormuleAvecIdentifiant[lastLeftBracket - 1] == '[')
                {
                    //cas ambigu entre un champ et une modalité nichée
                    isOk = _champ.IsChampReport && !EnumAgregationHelper.IsAgreged(_champ.Agregation);
                }
                else
                {
                    isOk = !EnumAgregationHelper.IsAgreged(_champ.Agregation);
                }

            }
        }
        else
        {
            // With no resolved reference, only a non-report field is refused, and only when its
            // formula is longer than one character and contains the lone-field prefix, ignoring
            // case.
            isOk = !(count > 1 && _proprieteChampCalculedVM.TexteFormuleAvecIdentifiant.Contains(MoteurTraductionChampFormule.PrefixeChampSeulDansFormuleIdentifiant, StringComparison.OrdinalIgnoreCase)) ||
                   _champ.IsChampReport;
        }
        return isOk;
    }
}
