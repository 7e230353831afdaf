/*
 * Command that awaits AppHelper.MiseAJourWordAsync with false, the stored callback and the force
 * flag, and shows the returned error when the operation reports failure.
 */
using System;
using System.Threading.Tasks;
using MyBuilder.RUI;
using MyException.FW.Interface;
using GalroVik.FW.Classe;

internal sealed class RemoveDisplayAction : CommandBase
{
    private readonly EventHandler rappel;
    private readonly bool forcer;

    internal RemoveDisplayAction(EventHandler rappel, bool forcer)
        : base("UNREADABLE_KEY_3")
    {
        this.rappel = rappel;
        this.forcer = forcer;
    }

    protected override async Task Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        IRetourAvecErreur retour = await AppHelper.MiseAJourWordAsync(false, this.rappel, this.forcer);
        // Only a failed result reaches the prompt; success ends without feedback.
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }
}
