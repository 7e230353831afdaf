using System;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// A renamed field's name in the destination fields' formulas: the formulas are kept with the fields' identifiers, so
/// the destination fields whose shown formula holds the name being replaced are noted before the rename, and show
/// their formula with the fields' names again once it is done.
/// </summary>
internal sealed partial class NameChangeAction
{
    private void RetenirChampsDestination(string nom)
    {
        _ChampsDestination.Clear();
        if (string.IsNullOrEmpty(nom))
        {
            return;
        }
        _ChampsDestination.AddRange(ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(_ConstructionModeleVM.ChampsDestinations).OfType<ChampDestinationVM>()
            .Where(champ => champ.TexteFormuleAvecNomChamp?.Contains(nom, StringComparison.OrdinalIgnoreCase) == true));
    }

    private void ActualiserChampsDestination()
    {
        foreach (ChampDestinationVM champ in _ChampsDestination)
        {
            champ.MettreAJourTexteFormuleAvecNomChamp();
        }
        _ChampsDestination.Clear();
    }
}
