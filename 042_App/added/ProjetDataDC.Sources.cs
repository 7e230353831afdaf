using App.Views;
using GalroVik.RUI.Vue;

namespace MyData.RUI.VueModele;

/// <summary>
/// A field's source change opens the source choice window; a consolidated field's opens its sources' dialog.
/// </summary>
public sealed partial class ProjetDataDC
{
    internal void ChangerChampSource(ChampDestinationVM champ)
    {
        var fenetre = new ChampSourceWindow(champ, champ.ObjetBinded, ConstructionModele);
        WindowManager.ShowWindow(fenetre, fenetre);
    }

    internal void ChangerChampSource(SelectionChampDialogVM selection) => AfficherSelectionChamps(selection);
}
