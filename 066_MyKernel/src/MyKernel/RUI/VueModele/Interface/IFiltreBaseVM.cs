/*
 * Filter view-model contracts. The non-generic one is a composite node whose parent is a
 * FiltreGroupeVM, with Precedent and Suivant navigation, negation and inherited flags, and
 * validation. The generic one also binds a FiltreBase and can set its parent.
 */
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;

namespace MyKernel.RUI.VueModele.Interface;

public interface IFiltreBaseVM<out T> : IVueModeleBase<T>, IMyCompositeAvecSetParent<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>, IFiltreBaseVM
    where T : FiltreBase
{
    /// <summary>
    /// Redeclares IsValide, so one public method in an implementing class satisfies both
    /// interfaces.
    /// </summary>
    MyException.FW.Classe.RetourAvecErreur IsValide();
}

public interface IFiltreBaseVM : IMyCompositeVM<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>, IOuvrable, ISelectable, IDelivery
{
    IFiltreBaseVM Precedent();

    IFiltreBaseVM Suivant();

    bool IsNot { get; set; }
    bool IsHerited { get; }

    MyException.FW.Classe.RetourAvecErreur IsValide();
}
