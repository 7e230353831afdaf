/*
 * Command that awaits AppHelper.MiseAJourWordAsync with the event handler and modal flag given at
 * construction, and shows the returned errors in a prompt when the operation is not successful.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.Interface;
using GalroVik.FW.Enumerateur;
using GalroVik.RUI.Behavior.Ribbon;
using System;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.Classe.PropertySerializer;
using MyKernel.BI.BI.MyEnum;
using MyException.FW.Interface;
using MyKernel.BI.BI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.Attribut;

internal sealed class AsyncRunCommand : CommandBase
{
    private readonly System.EventHandler _eventHandler;
    private readonly bool _isModal;
    /// <summary>
    /// The command label comes from a resource lookup; the handler and modal flag are kept for
    /// every run.
    /// </summary>
    internal AsyncRunCommand(System.EventHandler eventHandler, bool isModal) : base(ResourceStrings.diy(-1113803277)) {
        _eventHandler = eventHandler;
        _isModal = isModal;
    }

    protected override async Task Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        IRetourAvecErreur retour = await MyBuilder.RUI.AppHelper.MiseAJourWordAsync(true, _eventHandler, _isModal);
        if (!retour.IsOperationReussie)
        {
            GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }
}
