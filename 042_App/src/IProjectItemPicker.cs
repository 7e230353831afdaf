/*
 * Describes a project item picker: the collection to display, a multiple selector, a search text
 * with a command to clear it, two display flags, and a call that resets the selection.
 */
using System.Windows.Input;

using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

internal interface IProjectItemPicker
{
    MyObservableItemProjetCollection ListeAAfficher { get; }
    SelecteurMultiple<IItemProjetVM<ItemProjetBase>> SelecteurItemProjet { get; }
    string TexteRechercheItemProjet { get; set; }
    ICommand ClearRechercheCommand { get; }
    bool IsAfficherArbreItemsProjet { get; }
    bool IsAfficherModelesInvalides { get; }

    void NettoyeSelection();
}
