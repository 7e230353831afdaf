/*
 * Command that awaits AppHelper.MiseAJourPowerPointAsync with true, the stored callback and the
 * force flag, and shows the returned error when the operation reports failure.
 */
using System;
using System.Threading.Tasks;
using MyBuilder.RUI;
using MyException.FW.Interface;
using GalroVik.FW.Classe;

internal sealed class ApplyDisplayAction : CommandBase
{
    private readonly EventHandler rappel;
    private readonly bool forcer;

    internal ApplyDisplayAction(EventHandler rappel, bool forcer)
        : base("UNREADABLE_KEY_2")
    {
        this.rappel = rappel;
        this.forcer = forcer;
    }

    protected override async Task Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        IRetourAvecErreur retour = await AppHelper.MiseAJourPowerPointAsync(true, this.rappel, this.forcer);
        // Only a failed result reaches the prompt; success ends without feedback.
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }
}
