/*
 * Pairs a destination field view model with a collection of nameable field view models.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele;

internal sealed class ChampNameContext
{
    public static readonly string defaultText;

    public ChampDestinationVM ChampDestination { get; set; }

    public MyObservableCollectionSimple<NommableChampVM> NommableChamps { get; set; }
}
