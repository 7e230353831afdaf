using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Persistance.Classe;

namespace MyData.RUI.VueModele;

/// <summary>
/// The three loads of the project's opening that run off the UI thread: its tree, its warehouse tables' links to their
/// source models, and its OAuth tokens.
/// </summary>
public sealed partial class ProjetDataDC
{
    /// <summary>The project's tree is read from the server when the source has not handed it in yet.</summary>
    private Task ChargerArborescenceAsync(PersistanceMySystemClientLecture client) => Task.Run(() =>
    {
        if (ObjetBinded.Liste.Any())
            return;
        RetourAvecErreur retour = client.ChargerProjet(ObjetBinded, false);
        if (!retour.IsOperationReussie)
            MyAppDispatcherHelper.BeginInvoquer(() => Prompt.ShowRetourAvecErreur(retour, string.Empty));
    });

    /// <summary>Each model's warehouse tables are linked to the models that fill them.</summary>
    private Task<RetourAvecListErreur> RecupererLiensModeleSourceAsync(PersistanceMySystemClientLecture client) => Task.Run(() =>
    {
        var retour = new RetourAvecListErreur();
        foreach (Modele modele in ObjetBinded.GetModeles().ToList())
            modele.AffecterTableModeleSourceDW(ObjetBinded);
        return retour;
    });

    /// <summary>The project's OAuth tokens, which its connections sign in with.</summary>
    private Task ChargerTokensOAuthAsync(PersistanceMySystemClientLecture client) => Task.Run(() =>
    {
        var retour = client.ChargerTokensOAuth(ObjetBinded);
        if (!retour.IsOperationReussie)
            MyAppDispatcherHelper.BeginInvoquer(() => Prompt.ShowRetourAvecErreur(retour, string.Empty));
    });
}
