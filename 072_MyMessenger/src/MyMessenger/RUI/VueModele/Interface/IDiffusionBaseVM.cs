/*
 * Contracts for diffusion view models, which form a composite tree of diffusions and groups held
 * in MyObservableDiffusionCollection. The base interface covers identity, renaming, opening,
 * selection, search, edit and lock state, with methods to lock, unlock, refresh locking and apply
 * rights. The generic form adds binding to a DiffusionBase model, a settable parent and the name
 * typed during a rename.
 */
using System.ComponentModel;
using GalroVik.FW;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

namespace MyMessenger.RUI.VueModele.Interface;

public interface IDiffusionBaseVM : IIdentifiable, INotifyPropertyChanged, INomModifiable, IMyCompositeVM<IDiffusionBaseVM,DiffusionGroupeVM, MyObservableDiffusionCollection>, IOuvrable, ISelectable, IRecherchable, IItemExtensionVM
{
    bool IsInEdition { set; }
    bool IsModified { get; }
    bool IsVerrouilleForOthers { get; }
    bool IsVerrouilled { get; }
    bool IsHerited { get; }
    void GererDroit();
    void MettreAJourVerrouillage();
    void VerrouillerDiffusion();
    void DeverrouillerDiffusion();
}

public interface IDiffusionBaseVM<out T> : IDiffusionBaseVM, IVueModeleBase<T>,IMyCompositeVMAvecSetParent<IDiffusionBaseVM,MyMessenger.RUI.VueModele.MyDiffusionVM.DiffusionGroupeVM, MyObservableDiffusionCollection> where T : DiffusionBase
{
    string NomEnCoursRenommage { set; get; }
}
