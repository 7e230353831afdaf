using System.Collections.Generic;
using MyKernel.RUI.VueModele;

internal sealed partial class DiffusionValidationRule
{
    /// <summary>
    /// Identifiers of the automatic task pick-up rules, found again by RegleID among a job's
    /// warnings.
    /// </summary>
    internal const string ReglePriseEnChargeTacheParCenter = nameof(ReglePriseEnChargeTacheParCenter);
    internal const string ReglePriseEnChargeTacheParDestinataire = nameof(ReglePriseEnChargeTacheParDestinataire);

    /// <summary>
    /// Checks the channel's rules and keeps those that fail.
    /// </summary>
    private static void AjouterRegle(IEnumerable<RegleBase> regles, List<RegleBase> listeRegleDestinataires)
    {
        foreach (RegleBase regle in regles)
        {
            regle.Verifier();
            if (!regle.IsRespected)
                listeRegleDestinataires.Add(regle);
        }
    }
}
