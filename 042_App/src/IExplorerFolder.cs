/*
 * Describes a folder node in an explorer tree: it is itself an explorer item, and it exposes an
 * observable child list plus a method to bring that list in sync.
 */
using System.Collections.ObjectModel;

using MyData.RUI.VueModele.Interface;

using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;

using MyKernel.BI.BI.Interface;

internal interface IExplorerFolder : IItemExplorateur, ISelectable, IOuvrable, INom, IRecherchable, IMyGroupeVM, IMyCompositeVM, IMyComposite, IMyGroupe
{
    ObservableCollection<IItemExplorateur> Enfants { get; }

    void SyncChildren();
}
