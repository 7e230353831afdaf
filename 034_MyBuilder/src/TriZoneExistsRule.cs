/*
 * Validation rule for a field sorted by a fixed workbook zone. It fails when the selected zone
 * name is not among the workbook's zones, and passes in every other case. Other sort types, and an
 * empty zone, always pass.
 */
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed class TriZoneExistsRule : RegleBase
{
    private readonly ChampReportVM _champReport;
    private readonly ElementsTableur _elementsTableur;

    public TriZoneExistsRule(ChampReportVM champeReport, ElementsTableur elementsTableur)
    {
        _champReport = champeReport;
        _elementsTableur = elementsTableur;

        // Verified at once, so the rule has a state and message as soon as it is built.
        Verifier();
    }


    protected override void InternalVerifier()
    {
        if (_champReport.TriVM.TypeTri == EnumTri.FixerZone)
        {
            // This cast relies on the sort type being FixerZone, checked just above.
            var zone = ((TriFixerZone)_champReport.TriVM.TriBase).SelectedZone;
            if (!string.IsNullOrEmpty(zone))
            {
                //Si la zone n'existe pas dans le classeur
                if (!_elementsTableur.Zones.Any(z => z.Nom == zone))
                {
                    IsRespected = false;
                    Description = string.Format(Traduction.rs_TriZoneLaZoneXExistePasDansClasseur, zone);
                    return;
                }
            }
        }

        IsRespected = true;
        Description = string.Empty;
    }
}
