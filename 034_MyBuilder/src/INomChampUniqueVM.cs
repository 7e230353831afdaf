/// <summary>
/// Complement field view model that exposes its NomChampUniqueDansComplementModele rule. It also
/// carries the selection, opening, naming and search interfaces that IChampBaseComplementVM already
/// brings, listed again here.
/// </summary>
internal interface INomChampUniqueVM : MyBuilder.RUI.VueModele.IChampBaseComplementVM, GalroVik.RUI.VueModele.Interface.ISelectable, GalroVik.RUI.VueModele.Interface.IOuvrable, MyKernel.BI.BI.Interface.INomModifiable, MyKernel.BI.BI.Interface.INom, GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable, GalroVik.RUI.Composant.Interface.IElementBringIntoView, GalroVik.RUI.Composant.Interface.IElementRecherchable, GalroVik.RUI.VueModele.Interface.IRecherchable
{
    MyBuilder.RUI.VueModele.Regles.NomChampUniqueDansComplementModele NomChampUnique { get; }
}
