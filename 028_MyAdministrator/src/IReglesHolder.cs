/*
 * Exposes an observable collection of RegleBase rules for its holder.
 */
using MyKernel.RUI.VueModele;
using System.Collections.ObjectModel;

internal interface IReglesHolder
{
    ObservableCollection<RegleBase> Regles { get; }
}
