using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// The view models of a list of diffusions and groups.
/// </summary>
public sealed partial class MyObservableDiffusionCollection : MyObservableVueModeleCollectionSimpleBase<IDiffusionBaseVM, DiffusionBase>
{
    private readonly ProjetMessengerDC _projet;
    private readonly ISelecteur _selecteur;

    internal MyObservableDiffusionCollection(List<DiffusionBase> diffusions, ProjetMessengerDC projet, ISelecteur selecteur) : base(diffusions)
    {
        _projet = projet;
        _selecteur = selecteur;
        PeuplerCollection();
    }

    public override IDiffusionBaseVM Convertir(DiffusionBase objet) => objet switch
    {
        DiffusionLocal diffusion => new DiffusionVM(diffusion, null, _projet, _selecteur),
        DiffusionGroupe groupe => new DiffusionGroupeVM(groupe, null, _projet, _selecteur),
        _ => throw new MyCore.FW.Classe.InterneException($"MyObservableDiffusionCollection.Convertir : {objet}")
    };
}
