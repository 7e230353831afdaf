using System.Collections.Specialized;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.Classe;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// The lists of the sending window and of the Center wizard: filled when their caller asks, the
/// wizard's showing only its Center diffusions (and the groups).
/// </summary>
public sealed partial class MyObservableDiffusionCollection
{
    private readonly bool _isCenterBEUniquement;

    internal MyObservableDiffusionCollection(List<DiffusionBase> diffusions, EnumEditionProduit edition, ProjetMessengerDC projet, ISelecteur? selecteur, bool isCenterBEUniquement) : base(diffusions)
    {
        _projet = projet;
        _selecteur = selecteur!;
        _isCenterBEUniquement = isCenterBEUniquement;
    }

    public new void PeuplerCollection() => base.PeuplerCollection();

    protected override bool IsVisible(DiffusionBase objet) => !_isCenterBEUniquement || objet is not DiffusionLocal diffusion || diffusion.Type == EnumTypeDiffusion.CenterBE;

    /// <summary>
    /// Tells the views that the list changed as a whole.
    /// </summary>
    public void OnCollectionChanged() => OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
}
