/*
 * Rule over a local diffusion that fails when any diffused file reports a positive
 * obsolete-element count. An empty file list passes.
 */
using System.Linq;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;

using TradMyMessenger = MyTranslation.FW.Traduction;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleContientReportObsolete : RegleBase
{
    private readonly DiffusionLocal _diffusion;

    internal RegleContientReportObsolete(DiffusionLocal diffusion)
    {
        _diffusion = diffusion;
    }

    protected override void InternalVerifier()
    {
        if (_diffusion.ListeFichierDiffused.Any(f=>f.NombreElementsObsoletes > 0))
        {
            IsRespected = false;
            // This message carries no count, unlike the per-workbook obsolete rule.
            Description = TradMyMessenger.rs_DiffusionContientFichierObsolete;
        }
        else
        {
            IsRespected = true;
            Description = string.Empty;
        }
    }
}
