/*
 * Error-level rule that flags a local diffusion whose selected diffusion contains a file in the
 * myChart format. A diffusion that is not local passes without any of its files being inspected.
 */
using System.Linq;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

using TradMyMessenger = MyTranslation.FW.Traduction;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleContientTypeGraphePbDiffusion : RegleBase
{
    private readonly DiffusionVM _diffusion;

    internal RegleContientTypeGraphePbDiffusion(MyMessenger.RUI.VueModele.MyDiffusionVM.DiffusionVM diffusion)
    {
        // The icon is set in the constructor, so it is already fixed before the first
        // verification.
        RegleIcone = EnumRegleIcone.Error;
        _diffusion = diffusion;
    }

    protected override void InternalVerifier()
    {
        if (!_diffusion.IsDiffusionLocal())
        {
            IsRespected = true;
            Description = string.Empty;
            return;
        }

        // Only the currently selected diffusion is checked, and a single myChart file is enough to
        // fail the rule.
        if (_diffusion.DiffusionLocal().GetDiffusionSelectionnee().ListeFichierDiffused.Any(fd=>fd.FormatFd == Connexion_Client.CS_SERVICE_COM.EnumFormat.myChart))
        {
            IsRespected = false;
            Description = TradMyMessenger.rs_DiffusionContientTypeGraphePbDiffusion;
        }
        else
        {
            IsRespected = true;
            Description = string.Empty;
        }
    }
}
