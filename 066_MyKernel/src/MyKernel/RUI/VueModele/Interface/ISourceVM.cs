/*
 * Source view-model contracts. The non-generic one gives a name, a rules collection and a
 * name-with-server text. The generic one binds a SourceBase and adds server names in plain and
 * upper form, plus RaiseNom.
 */
using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;

namespace MyKernel.RUI.VueModele.Interface;

public interface ISourceVM<out T> : IVueModeleBase<T>, ISourceVM
    where T : BI.BI.Classe.SourceBase
{
    void RaiseNom();

    string NomServeur { get; }
    string NomServeurUpper { get; }
}

public interface ISourceVM : INom, ISelectableProjetSourceVM, ISelectable, IOuvrable
{
    ObservableCollection<RegleBase> Regles { get; }

    string NomAvecServeur { get; }
}
