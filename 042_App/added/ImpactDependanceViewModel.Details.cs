using System.Linq;
using GalroVik.FW.Classe;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// The detail of an impact line: the tab of its kind, and the dashboards, diffusions and workbooks that read the
/// analysed model's fields since the chosen period's start, as the server's logs count them.
/// </summary>
internal sealed partial class ImpactDependanceViewModel
{
    private void Initialiser(EnumImpactEtDependanceTypeItemResume type)
    {
        SelectedOngletIndex = type switch
        {
            EnumImpactEtDependanceTypeItemResume.ImpactDiffusions => 1,
            EnumImpactEtDependanceTypeItemResume.ImpactClasseurs => 2,
            _ => 0,
        };
    }

    private void Initialiser()
    {
        DetailsTableauDeBord.Clear();
        DetailsDiffusion.Clear();
        DetailsClasseur.Clear();
        DiagramViewModel page = _impactItem.GetPageConcernee();
        Modele modele = page.GetModeleAnalyse();
        if (modele == null || SelectedPeriode == null)
        {
            return;
        }
        var parametres = new ImpactEtDependanceAnalyseDetailParametres(
            modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>().Select(champ => (modele.Identifiant, champ.Identifiant)).ToList(),
            SelectedPeriode.ComputeStartDate(), null, null);
        var retour = page.GetProjetDataDC().GetPersistance().GetImpactEtDependanceDetail(parametres);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return;
        }
        DetailsTableauDeBord.AddRange(retour.Retour.DetailsTableauDeBord.Select(detail => new ImpactEtDependanceDetailTableauDeBordVM(detail)));
        DetailsDiffusion.AddRange(retour.Retour.DetailsDiffusion.Select(detail => new ImpactEtDependanceDetailDiffusionVM(detail)));
        DetailsClasseur.AddRange(retour.Retour.DetailsClasseur.Select(detail => new ImpactEtDependanceDetailClasseurVM(detail)));
    }
}
