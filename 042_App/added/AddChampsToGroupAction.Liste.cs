using System.Linq;
using MyData.RUI.VueModele;

internal sealed partial class AddChampsToGroupAction
{
    /// <summary>Each new field joins the editor's watch on transformed fields.</summary>
    private void Initialiser()
    {
        foreach (ChampDestinationVM champ in MyKernel.RUI.VueModele.Interface.ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(GetChamps()).OfType<ChampDestinationVM>())
            ConstructionModele.EnregistrerChampDestination(champ);
    }

    private static bool IsChampATransformer(ChampDestinationVM champ) => ChampDestinationFilter.Instance.EstChampTransforme(champ);

    protected override void AjouterChampSansPosition(ChampBaseDestinationBaseVM champ) => ConstructionModele.ChampsDestinations.Add(champ);

    protected override void AjouterChampALaPosition(int i, ChampBaseDestinationBaseVM champ) => ConstructionModele.ChampsDestinations.Insert(i, champ);

    protected override void AnnulerAjoutChamp(ChampBaseDestinationBaseVM champ) => ConstructionModele.ChampsDestinations.Remove(champ);
}
