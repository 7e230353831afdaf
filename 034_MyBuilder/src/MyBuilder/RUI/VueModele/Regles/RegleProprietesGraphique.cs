/*
 * Validates the chart settings of a report. Nothing is checked when the report runs without a
 * chart or is a waterfall. Otherwise a chart type must be selected, and a 3D type may not be
 * combined with other series types.
 */
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;


namespace MyBuilder.RUI.VueModele.Regles;
/// <summary>
/// Décrit la règle de gestion des propriétés d'un graphique.
/// </summary>
public sealed class RegleProprietesGraphique : RegleBase
{
    #region fields
    private readonly ProprieteGraphiqueDC _proprieteGraphique;
    #endregion fields

    #region constructors

    internal RegleProprietesGraphique(ProprieteGraphiqueDC proprieteGraphique)
    {
        _proprieteGraphique = proprieteGraphique;
        Verifier();
    }

    #endregion constructors


    protected override void InternalVerifier()
    {
        if (_proprieteGraphique.GetIsExecuterAvecGraphe() == false || _proprieteGraphique.Report.IsWaterfall)
        {
            IsRespected = true;
            Description = string.Empty;
            return;
        }

        var val = _proprieteGraphique.SelectedTypeGraphique?.Item;
        if (val is null)
        {
            IsRespected = false;
            Description = Traduction.rs_VeuillezSelectionnerTypeDeGraphique;
            return;
        }

        // The main type is added to the series override types, and the combination fails if at
        // least two entries are not Bulle and any entry is 3D. Example: a 3D main type plus one
        // non-Bulle override gives two non-Bulle entries and fails; a 3D main type with only Bulle
        // overrides passes.
        var surchList = _proprieteGraphique.SurchargeSeries.Select(i => i.SelectedTypeGraphique.Item).ToList();
        surchList.Add(val.Value);
        if (surchList.Count(i => i != EnumTypeGraphique.Bulle) >= 2)
        {
            if (surchList.Any(i => i.IsTypeEn3D()))
            {
                IsRespected = false;
                Description = Traduction.rs_UnGraphique3DNePeutPasEtreCombined;
                return;
            }
        }

        IsRespected = true;
        Description = string.Empty;

    }
}
