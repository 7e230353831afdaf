namespace MyData.RUI.VueModele.MyEnum;

/// <summary>
/// The view models' internal error texts, named by their keys.
/// </summary>
internal static class MessagesErreurInterne
{
    internal const string bu_Element_selectionne__0__doit_etre_de_type__1_ = "Element sélectionné {0} doit être de type {1} : ";
}
